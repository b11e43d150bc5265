// Stand-in for the product's CyroRex.mPOS.Core.Models users: user profiles, the signed-in user's context and what a ticket keeps of its employee.
using System;
using System.Collections.Generic;
using CyroRex.mPOS.Core.Interfaces;

namespace CyroRex.mPOS.Core.Models
{
    public class UserProfile : ModelBase<UserProfile>
    {
        public string UserName { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; } = true;

        /// <summary>The names of the user's roles (see Security.Roles).</summary>
        public List<string> Roles { get; set; } = new List<string>();

        /// <summary>A user is found by the user name.</summary>
        public override string GetId() => Id ?? UserName;
    }

    /// <summary>A user as the configuration and mock filters list them.</summary>
    public class User
    {
        public string UserName { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }
    }

    /// <summary>The signed-in user: profile, roles and the cash register signed in at.</summary>
    public class UserProfileContext
    {
        public string UserName { get; set; }

        public string Name { get; set; }

        public List<string> Roles { get; set; } = new List<string>();

        public UserProfileContextCashRegisterDevice Device { get; set; }
    }

    public class UserProfileContextCashRegisterDevice
    {
        public string Name { get; set; }

        public CashRegisterReadOnlyDeviceSettings Settings { get; set; } = new CashRegisterReadOnlyDeviceSettings();
    }

    /// <summary>What a ticket keeps of its employee.</summary>
    public class UserInfo : IEquatable<UserInfo>
    {
        public string UserName { get; set; }

        public string Name { get; set; }

        public static UserInfo Create(UserProfile userProfile)
        {
            if (userProfile == null)
                throw new ArgumentNullException(nameof(userProfile));
            return new UserInfo { UserName = userProfile.UserName, Name = userProfile.Name };
        }

        public static UserInfo Create(IPortosIdentity identity)
        {
            if (identity == null)
                throw new ArgumentNullException(nameof(identity));
            return new UserInfo { UserName = identity.UserName, Name = identity.Name };
        }

        public bool Equals(UserInfo other) => other != null && UserName == other.UserName && Name == other.Name;

        public override bool Equals(object obj) => Equals(obj as UserInfo);

        public override int GetHashCode() => (UserName ?? string.Empty).GetHashCode();
    }
}
