/*
 * Refresh tick sizes, one bit each, combinable with bitwise OR.
 */
using System;

namespace VelvoVia
{
	[Flags]
	public enum RefreshTick
	{
		Small = 0x01,
		Big = 0x02,
		Huge = 0x04,
		VeryHuge = 0x08
	}
}
