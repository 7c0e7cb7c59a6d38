/*
 * Wraps a native ad engine handle, m_Impl, which the constructor creates and every Module1 call
 * receives. Strings are copied into unmanaged ANSI buffers and freed once the call returns.
 * Methods that return arrays or images call the native function twice: first with a null buffer to
 * learn the count or byte size, then with a pinned managed buffer to fill it.
 */
using System;
using System.Runtime.InteropServices;

namespace AdManaged;

public partial class CommercialAdAction
{
	public unsafe CommercialAdAction()
	{
		m_Impl = Module1.la();
	}

	~CommercialAdAction()
	{
		Dispose(false);
	}

	public unsafe int Init(string game_hash, string ad_cache_folder, int timeout)
	{
		IntPtr hash = Marshal.StringToHGlobalAnsi(game_hash), folder = Marshal.StringToHGlobalAnsi(ad_cache_folder);
		int result = Module1.lb(m_Impl, (sbyte*)hash, (sbyte*)folder, timeout);
		Marshal.FreeHGlobal(hash);
		Marshal.FreeHGlobal(folder);
		return result;
	}

	public unsafe int Get_Zone_Id(string zone_name)
	{
		IntPtr name = Marshal.StringToHGlobalAnsi(zone_name);
		int zone_id = Module1.le(m_Impl, (sbyte*)name);
		Marshal.FreeHGlobal(name);
		return zone_id;
	}

	public unsafe AdList[] Get_Ad_Format_List_For_Zone(int zone_id)
	{
		// Each format takes four ints: ad id, width, height and an animated flag. A count of 2
		// therefore sizes the array at 8.
		int[] formats = new int[Module1.lf(m_Impl, zone_id, null) * 4];
		fixed (int* p = formats) Module1.lf(m_Impl, zone_id, p);
		AdList[] list = new AdList[formats.Length / 4];
		for (int i = 0; i < list.Length; i++)
			list[i] = new AdList(formats[i * 4], formats[i * 4 + 1], formats[i * 4 + 2], formats[i * 4 + 3] != 0);
		return list;
	}

	public unsafe Frame Get_Ad_Image(int ad_id, int frame)
	{
		int width, height, size = Module1.li(m_Impl, ad_id, frame, &width, &height, null);
		// A negative size from the sizing call means there is no image, and null is returned.
		if (size < 0) return null;
		Frame image = new Frame { width = width, height = height, data = new byte[size] };
		fixed (byte* data = image.data) Module1.li(m_Impl, ad_id, frame, &width, &height, data);
		return image;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool Download_Ad(int ad_id, AdDownloaded callback)
	{
		download_callback download = new download_callback { callback = callback };
		CallbackWrapper wrapper = download.run;
		// The GCHandle keeps the delegate reachable, so the function pointer handed to native code
		// stays valid after this method returns.
		download.gch_dlg = GCHandle.Alloc(wrapper);
		return Module1.lk(m_Impl, ad_id, Marshal.GetFunctionPointerForDelegate(wrapper), null);
	}
}
