/*
 * Exposes native ad objects through managed classes. CommercialAdAction and AdHelper3D each hold
 * one native pointer in m_Impl and forward their calls, with that pointer, to static functions on
 * Module1. AdHelper3D.Work passes a CommercialAdAction's pointer to native code, which is why that
 * field is internal. AdList and Frame only carry data, and download_callback turns native path
 * strings into managed ones for an AdDownloaded handler. Dispose() runs a teardown call, deletes
 * the native object and nulls the pointer, so a second Dispose() does nothing.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace AdManaged;

public class AdList
{
	public int AdId;

	public int width;

	public int height;

	public bool animated;

	public AdList(int _id, int _w, int _h, [MarshalAs(UnmanagedType.U1)] bool _a)
	{
		AdId = _id;
		width = _w;
		height = _h;
		animated = _a;
	}

	public AdList()
	{
	}
}

public class Frame
{
	public int width;

	public int height;

	public byte[] data;
}

public delegate void AdDownloaded(int id, string path, [MarshalAs(UnmanagedType.U1)] bool animated);

public partial class CommercialAdAction : IDisposable
{
	private class download_callback
	{
		public AdDownloaded callback;

		public GCHandle gch_dlg;

		public unsafe void run(int id, sbyte* _path, [MarshalAs(UnmanagedType.U1)] bool anim, void* user)
		{
			// Copies the zero-terminated native bytes into a managed string, so the handler never
			// keeps the native pointer; the user pointer is not used.
			string path = new string(_path);
			callback(id, path, anim);
		}
	}

	/// <summary>
	/// Cdecl makes this delegate use the C calling convention when native code calls it, and its
	/// parameters match run so run can be bound to it.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private unsafe delegate void CallbackWrapper(int id, sbyte* path, [MarshalAs(UnmanagedType.U1)] bool animated, void* user);

	internal unsafe global::CommercialAdAction* m_Impl;

	[return: MarshalAs(UnmanagedType.U1)]
	public bool Init(string game_hash, string ad_cache_folder)
	{
		// Forwards to the three-argument Init with 2500 as the last argument and reports success
		// when that call returns nonzero.
		return Init(game_hash, ad_cache_folder, 2500) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool Init(string game_hash)
	{
		// Works like the two-string overload but passes an empty cache folder.
		return Init(game_hash, "", 2500) != 0;
	}

	public unsafe void CleanUp()
	{
		// m_Impl stays set after this call; only the Dispose path deletes the native object.
		Module1.mb(m_Impl);
	}

	public unsafe int Get_Ad_For_Zone(string zone_name, float ratio)
	{
		// Resolves the name with Get_Zone_Id, then takes the same path as the integer overload.
		int zone_id = Get_Zone_Id(zone_name);
		return Module1.mh(m_Impl, zone_id, ratio);
	}

	public unsafe int Get_Ad_For_Zone(int zone_id, float ratio)
	{
		return Module1.mh(m_Impl, zone_id, ratio);
	}

	public AdList[] Get_Ad_Format_List_For_Zone(string zone_name)
	{
		return Get_Ad_Format_List_For_Zone(Get_Zone_Id(zone_name));
	}

	public Frame Get_Ad_Image(int ad_id)
	{
		// Passes -1 as the second argument to the two-argument overload.
		return Get_Ad_Image(ad_id, -1);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool Add(int ad_id)
	{
		return Module1.ly(m_Impl, ad_id);
	}

	public unsafe int Get_Ad_Impression_Counter(int ad_id)
	{
		return Module1.lx(m_Impl, ad_id);
	}

	public unsafe void Close_Ad(int ad_id)
	{
		Module1.lw(m_Impl, ad_id);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool Is_Ad_Expired(int ad_id)
	{
		return Module1.lv(m_Impl, ad_id);
	}

	public unsafe void Work()
	{
		Module1.lu(m_Impl);
	}

	private unsafe void FinalizeImpl()
	{
		if (m_Impl != null)
		{
			Module1.lt(m_Impl);
			Module1.delete(m_Impl);
		}
	}

	protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			if (m_Impl != null)
			{
				Module1.lt(m_Impl);
				Module1.delete(m_Impl);
				// Nulling the pointer makes a second Dispose() skip the release, so this path
				// deletes the native object only once.
				m_Impl = null;
			}
			return;
		}
		// With disposing false, m_Impl is left as is and the object is released only if the
		// pointer is still set.
		FinalizeImpl();
	}

	public void Dispose()
	{
		Dispose(true);
		// The native object is already released here, so finalization would have nothing left to
		// do.
		GC.SuppressFinalize(this);
	}
}

public class AdHelper3D : IDisposable
{
	private unsafe global::AdHelper3D* m_Impl;

	public unsafe AdHelper3D()
	{
		// This object owns the returned native pointer until Dispose or finalization releases it.
		m_Impl = Module1.lr();
	}

	~AdHelper3D()
	{
		// Reaches FinalizeImpl, which releases the native object only if Dispose(true) has not
		// already nulled the pointer.
		Dispose(false);
	}

	public unsafe int Add_Ad(int ad_id, float Ax, float Ay, float Az, float Bx, float By, float Bz, float Cx, float Cy, float Cz)
	{
		return Module1.lq(m_Impl, ad_id, Ax, Ay, Az, Bx, By, Bz, Cx, Cy, Cz);
	}

	public unsafe void Remove_Ad(int billboard_id)
	{
		Module1.lp(m_Impl, billboard_id);
	}

	public unsafe void Clear()
	{
		Module1.lo(m_Impl);
	}

	public unsafe void Stop_Time()
	{
		Module1.ln(m_Impl);
	}

	public unsafe void Start_Time()
	{
		Module1.lm(m_Impl);
	}

	public unsafe void Work(CommercialAdAction handler)
	{
		// A null handler throws NullReferenceException here, before native code is reached.
		Module1.ll(m_Impl, handler.m_Impl);
	}

	private unsafe void FinalizeImpl()
	{
		if (m_Impl != null)
		{
			Module1.lj(m_Impl);
			Module1.delete(m_Impl);
		}
	}

	protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			if (m_Impl != null)
			{
				Module1.lj(m_Impl);
				Module1.delete(m_Impl);
				m_Impl = null;
			}
			return;
		}
		FinalizeImpl();
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
