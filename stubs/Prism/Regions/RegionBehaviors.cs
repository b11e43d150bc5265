// Stand-in for Prism's region behaviors: behaviors attached to each region made from XAML, registered by key in the behavior factory.
using System;
using System.Collections;
using System.Collections.Generic;
using CommonServiceLocator;

namespace Prism.Regions
{
    public interface IRegionBehavior
    {
        IRegion Region { get; set; }

        void Attach();
    }

    public interface IRegionBehaviorCollection : IEnumerable<KeyValuePair<string, IRegionBehavior>>
    {
        void Add(string key, IRegionBehavior regionBehavior);

        bool ContainsKey(string key);

        IRegionBehavior this[string key] { get; }
    }

    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing(string behaviorKey, Type behaviorType);

        bool ContainsKey(string behaviorKey);

        IRegionBehavior CreateFromKey(string key);
    }

    public abstract class RegionBehavior : IRegionBehavior
    {
        /// <summary>
        /// In Prism, setting Region after the behavior is attached throws
        /// InvalidOperationException; this stub allows it and lets Attach run more than once.
        /// </summary>
        public IRegion Region { get; set; }

        public void Attach()
        {
            if (Region == null)
                throw new InvalidOperationException("The behavior has no region to attach to.");

            OnAttach();
        }

        protected abstract void OnAttach();
    }

    public class RegionBehaviorCollection : IRegionBehaviorCollection
    {
        private readonly IRegion region;
        private readonly Dictionary<string, IRegionBehavior> behaviors = new Dictionary<string, IRegionBehavior>();

        public RegionBehaviorCollection(IRegion region)
        {
            this.region = region;
        }

        public IRegionBehavior this[string key] => behaviors[key];

        /// <summary>
        /// The behavior is attached to the region as it is added.
        /// </summary>
        public void Add(string key, IRegionBehavior regionBehavior)
        {
            behaviors.Add(key, regionBehavior ?? throw new ArgumentNullException(nameof(regionBehavior)));
            regionBehavior.Region = region;
            regionBehavior.Attach();
        }

        public bool ContainsKey(string key) => behaviors.ContainsKey(key);

        public IEnumerator<KeyValuePair<string, IRegionBehavior>> GetEnumerator() => behaviors.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly IServiceLocator serviceLocator;
        private readonly Dictionary<string, Type> behaviorTypes = new Dictionary<string, Type>();

        public RegionBehaviorFactory(IServiceLocator serviceLocator)
        {
            this.serviceLocator = serviceLocator;
        }

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            if (!typeof(IRegionBehavior).IsAssignableFrom(behaviorType))
                throw new ArgumentException($"{behaviorType} is not a region behavior.", nameof(behaviorType));

            if (!behaviorTypes.ContainsKey(behaviorKey))
                behaviorTypes.Add(behaviorKey, behaviorType);
        }

        public bool ContainsKey(string behaviorKey) => behaviorTypes.ContainsKey(behaviorKey);

        /// <summary>
        /// An unregistered key throws KeyNotFoundException from the dictionary here, where Prism's
        /// factory throws an ArgumentException.
        /// </summary>
        public IRegionBehavior CreateFromKey(string key) => (IRegionBehavior)serviceLocator.GetInstance(behaviorTypes[key]);

        public IEnumerator<string> GetEnumerator() => behaviorTypes.Keys.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
