// Stand-in for the System.Management package (WMI), used only where the OS is not Windows: there the
// real package throws PlatformNotSupportedException. It holds only the members that USBManager calls.
// There is no WMI here, so the event watcher starts and never raises, and a searcher finds no drives:
// drives then arrive only through USBManager's debug folder.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
	public class PropertyData
	{
		public object Value { get; set; }
	}

	public class PropertyDataCollection
	{
		private readonly Dictionary<string, PropertyData> _properties = new Dictionary<string, PropertyData>();

		public PropertyData this[string propertyName] => _properties[propertyName];
	}

	public class ManagementBaseObject
	{
		public PropertyDataCollection Properties { get; } = new PropertyDataCollection();

		public object this[string propertyName] => Properties[propertyName].Value;
	}

	public class ManagementObject : ManagementBaseObject
	{
		/// <summary>
		/// Without WMI no object is related to another.
		/// </summary>
		public ManagementObjectCollection GetRelated(string relatedClass) => new ManagementObjectCollection();
	}

	public class ManagementObjectCollection : IEnumerable, IDisposable
	{
		private readonly List<ManagementObject> _objects = new List<ManagementObject>();

		public IEnumerator GetEnumerator() => _objects.GetEnumerator();

		public void Dispose()
		{
		}
	}

	public class ManagementObjectSearcher : IDisposable
	{
		public ManagementObjectSearcher(string queryString)
		{
		}

		/// <summary>
		/// Without WMI the query finds nothing.
		/// </summary>
		public ManagementObjectCollection Get() => new ManagementObjectCollection();

		public void Dispose()
		{
		}
	}

	public class WqlEventQuery
	{
		public WqlEventQuery(string queryOrEventClassName)
		{
		}
	}

	public class EventArrivedEventArgs : EventArgs
	{
		public ManagementBaseObject NewEvent { get; set; }
	}

	public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

	public class ManagementEventWatcher
	{
		/// <summary>
		/// Never raised: without WMI no volume event arrives.
		/// </summary>
#pragma warning disable CS0067
		public event EventArrivedEventHandler EventArrived;
#pragma warning restore CS0067

		public WqlEventQuery Query { get; set; }

		public void Start()
		{
		}
	}
}
