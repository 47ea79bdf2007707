// Stand-in for DirectShowLib (can't be had here): the types VideoInNode names.
// There is no DirectShow on this machine, so no device category lists a device.
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
	public interface IBaseFilter
	{
		int QueryFilterInfo(out FilterInfo pInfo);
	}

	public struct FilterInfo
	{
		public string achName;
		public object pGraph;
	}

	public interface ISpecifyPropertyPages
	{
		int GetPages(out DsCAUUID pPages);
	}

	public struct DsCAUUID
	{
		public int cElems;
		public IntPtr pElems;
	}

	public enum VfwCompressDialogs { Config = 1, About = 2 }

	public interface IAMVfwCompressDialogs
	{
		int ShowDialog(VfwCompressDialogs bDialog, IntPtr hWnd);
	}

	public static class FilterCategory
	{
		public static readonly Guid VideoInputDevice = Guid.Empty;
	}

	public class DsDevice
	{
		public string Name { get; private set; }
		public IMoniker Mon { get; private set; }

		public static DsDevice[] GetDevicesOfCat(Guid category)
		{
			return new DsDevice[0];
		}
	}

	public static class DsError
	{
		public static void ThrowExceptionForHR(int hr)
		{
			if (hr < 0) Marshal.ThrowExceptionForHR(hr);
		}
	}
}
