/*
 * Raises OnUSBDriveChanged when a drive volume appears or disappears, from two sources. A WMI
 * volume-change watcher reports an arrival only for a drive found among external or removable
 * disks, and passes every removal through. A file system watcher on a fixed folder raises Inserted
 * on a created entry and Removed on a rename, reporting the folder path. It runs only if that
 * folder exists, and only DEBUG builds create it. GetExternalDevices maps disk drives to
 * partitions to logical disk roots, which GetLastUsbDrivePath also uses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;

namespace Microsoft.WIC.Library.USBManager
{
	public class USBManager
	{
		public delegate void USBDriveChangedDelegate(EventType eventType, string path);

		private object _watcher;

		private const string _watchPath = "C:\\6f49b138-0ef2-11ec-82a8-0242ac130003";

		public event USBDriveChangedDelegate OnUSBDriveChanged;

		public USBManager()
		{
			var watcher = new ManagementEventWatcher();
			// Only codes 2 and 3 are selected, matching EventType, so the cast below lands on a
			// defined member.
			var query = new WqlEventQuery("SELECT * FROM Win32_VolumeChangeEvent WHERE EventType = 2 or EventType = 3");
			watcher.EventArrived += (s, e) =>
			{
				// A name such as E: gets a trailing backslash so it compares equal to the roots
				// GetExternalDevices returns.
				var driveName = e.NewEvent.Properties["DriveName"].Value.ToString() + "\\";
				var eventType = (EventType)((ushort)e.NewEvent.Properties["EventType"].Value);

				if (eventType == EventType.Inserted && !GetExternalDevices().Any(x => x == driveName))
				{
					// No point in triggering inserted if not an external device.
					return;
				}

				OnUSBDriveChanged?.Invoke(eventType, driveName);
			};
			watcher.Query = query;
			watcher.Start();

			// Must come before MonitorDirectory, which returns early if the folder is missing;
			// outside DEBUG this call is removed.
			CreateMonitorDirectory();
			MonitorDirectory();
		}

		private void MonitorDirectory()
		{
			if (!Directory.Exists(_watchPath))
			{
				return;
			}

			var watcher = new FileSystemWatcher();
			watcher.Path = _watchPath;
			watcher.Filter = string.Empty;

			watcher.Created += (s, e) =>
			{
				OnUSBDriveChanged?.Invoke(EventType.Inserted, watcher.Path);
			};

			watcher.Renamed += (s, e) =>
			{
				OnUSBDriveChanged?.Invoke(EventType.Removed, watcher.Path);
			};

			watcher.EnableRaisingEvents = true;
			_watcher = watcher;
		}

		[Conditional("DEBUG")]
		private void CreateMonitorDirectory()
		{
			try
			{
				Directory.CreateDirectory(_watchPath);
			}
			catch (Exception)
			{ }
		}

		public string GetLastUsbDrivePath()
		{
			// Returns null when no external drive is found.
			return GetExternalDevices().LastOrDefault();
		}

		private static IEnumerable<string> GetExternalDevices()
		{
			// return all root directories of external devices.
			using var searcher = new ManagementObjectSearcher("select * from Win32_DiskDrive");
			using var drives = searcher.Get();
			// One disk can yield several partitions and logical disks. ToList runs the queries
			// before the searcher is disposed.
			return drives.Cast<ManagementObject>()
				.Where(drive => IsExternalDrive(drive))
				.SelectMany(drive => drive.GetRelated("Win32_DiskPartition").Cast<ManagementObject>())
				.SelectMany(o => o.GetRelated("Win32_LogicalDisk").Cast<ManagementObject>())
				.Select(i => Convert.ToString(i["Name"]) + "\\").ToList();
		}

		public static bool IsExternalDrive(ManagementObject managementObject)
		{
			// A missing or non-string MediaType counts as not external.
			if (managementObject.Properties["MediaType"].Value is string mediaType)
			{
				if (mediaType.Contains("external", StringComparison.InvariantCultureIgnoreCase) ||
					mediaType.Contains("removable", StringComparison.InvariantCultureIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
	}
}
