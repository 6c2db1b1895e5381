/*
 * Names the two volume change codes that USBManager receives and raises.
 */
namespace Microsoft.WIC.Library.USBManager
{
	public enum EventType
	{
		Inserted = 2,
		Removed = 3
	}
}
