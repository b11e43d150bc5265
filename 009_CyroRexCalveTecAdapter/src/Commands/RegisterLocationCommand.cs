/*
 * Builds an FSGPS command text from a Location and returns the send task without using any reply.
 * The text starts with the location type number and a backslash, followed by fields chosen by
 * type.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CalveTec;
using JetBrains.Annotations;
using CyroRex.CalveTecAdapter.Commands.Abstraction;
using CyroRex.CalveTecAdapter.Models;

namespace CyroRex.CalveTecAdapter.Commands
{
	[UsedImplicitly]
	internal sealed class RegisterLocationCommand : ICommand
	{
		private readonly Location location;

		public RegisterLocationCommand(Location location)
		{
			this.location = location ?? throw new ArgumentNullException(nameof(location));
		}

		public Task ExecuteAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			var command = CreateCommand(location);

			return service.SendDataAsync(command, false, cancellationToken);
		}

		/// <summary>Format: FSGPS&lt;type&gt;\&lt;value&gt;[value,value,value,value,value]</summary>
		private static string CreateCommand(Location location)
		{
			if (location == null) throw new ArgumentNullException(nameof(location));

			// The type is written as its number, so GPS gives "FSGPS1\", Address "FSGPS2\" and
			// Other "FSGPS3\".
			string command = $@"FSGPS{(int)location.Type}\";

			// A type outside these three cases sends only the prefix.
			switch (location.Type)
			{
				case LocationType.Address:
					var address = location.GetPhysicalAddress();

					command += string.Join(
						@"\",
						address.StreetName,
						address.PropertyRegistrationNumber,
						address.PostalCode,
						address.Municipality,
						address.BuildingNumber);
					break;

				case LocationType.GPS:
					var geoCoordinates = location.GetGeoCoordinates();

					// Invariant culture keeps a dot as the decimal separator, and longitude comes
					// first, so 17.1 and 48.15 give "FSGPS1\17.1\48.15".
					command += string.Join(
						@"\",
						geoCoordinates.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture),
						geoCoordinates.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
					break;

				case LocationType.Other:
					command += (string)location.GetOther();
					break;
			}

			return command;
		}
	}
}
