/*
 * Per-country feature flags, one bit each, so several can be combined with bitwise OR.
 */
using System;

namespace VelvoVia.Model
{
	[Flags]
	public enum AppServiceFeatures
	{
		None = 0x00,
		OfficialInformation = 0x01,
		Cameras = 0x02,
		TrafficReporting = 0x04,
		TrafficNotification = 0x08,
		ParkingLots = 0x10
	}
}
