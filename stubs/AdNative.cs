// Stand-in for the native ad engine and its ad server (ads.txt in the ad cache folder), which can't be had.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using std;

internal struct CommercialAdAction { public GCHandle state; }

internal struct AdHelper3D { public GCHandle state; }

internal class AdRecord { public int id, width, height, count; public string zone, file; public bool animated, open; public DateTime expires; }

internal class AdState
{
	public string folder;
	public List<AdRecord> ads = new();
	public List<string> zones = new();
	public List<Action> downloads = new();
}

internal class Billboard { public int ad; public long ms; }

internal class BillboardState
{
	public Stopwatch clock = new();
	public long last;
	public int next;
	public Dictionary<int, Billboard> boards = new();
}

internal static unsafe class Module1
{
	static AdState S(CommercialAdAction* p) => (AdState)p->state.Target;
	static BillboardState B(AdHelper3D* p) => (BillboardState)p->state.Target;
	static AdRecord Find(CommercialAdAction* p, int id) => S(p).ads.Find(a => a.id == id);
	static AdRecord[] Zone(CommercialAdAction* p, int zone_id) => S(p).ads.Where(a => S(p).zones.IndexOf(a.zone) + 1 == zone_id).ToArray();
	static bool Expired(AdRecord a) => DateTime.Now >= a.expires;
	static string FilePath(CommercialAdAction* p, AdRecord a) => a == null ? null : Path.GetFullPath(Path.Combine(S(p).folder, a.file));

	static T* New<T>(object state) where T : unmanaged
	{
		T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
		*(GCHandle*)p = GCHandle.Alloc(state);
		return p;
	}

	public static void lc(NativeText* target, NativeText* source) => *target = *source;
	public static void ld(NativeText* target) => *target = default;
	public static void lg(NativeCounter* target, NativeCounter* source) => *target = *source;
	public static void lh(NativeHandleBlock* target, NativeHandleBlock* source) => *target = *source;
	public static void delete(void* p) => Marshal.FreeHGlobal((IntPtr)p);
	public static CommercialAdAction* la() => New<CommercialAdAction>(new AdState());
	public static void lt(CommercialAdAction* p) => p->state.Free();

	public static int lb(CommercialAdAction* p, sbyte* game_hash, sbyte* folder, int timeout)
	{
		AdState s = S(p);
		s.folder = new string(folder);
		if (new string(game_hash) == "") return 0;
		try
		{
			s.ads = File.ReadAllLines(Path.Combine(s.folder, "ads.txt")).Where(l => l != "").Select(l => l.Split(' '))
				.Select(f => new AdRecord { id = int.Parse(f[0]), zone = f[1], width = int.Parse(f[2]), height = int.Parse(f[3]), animated = f[4] == "1", expires = DateTime.Parse(f[5]), file = f[6] }).ToList();
		}
		catch { return 0; }
		s.zones = s.ads.Select(a => a.zone).Distinct().ToList();
		return 1;
	}

	public static void mb(CommercialAdAction* p) => p->state.Target = new AdState();
	public static int le(CommercialAdAction* p, sbyte* zone_name) => S(p).zones.IndexOf(new string(zone_name)) + 1;

	public static int mh(CommercialAdAction* p, int zone_id, float ratio)
	{
		AdRecord best = Zone(p, zone_id).Where(a => !Expired(a)).OrderBy(a => Math.Abs((float)a.width / a.height - ratio)).FirstOrDefault();
		best?.open = true;
		return best?.id ?? 0;
	}

	public static int lf(CommercialAdAction* p, int zone_id, int* formats)
	{
		AdRecord[] list = Zone(p, zone_id);
		foreach (AdRecord a in list)
			if (formats != null) { *formats++ = a.id; *formats++ = a.width; *formats++ = a.height; *formats++ = a.animated ? 1 : 0; }
		return list.Length;
	}

	public static int li(CommercialAdAction* p, int ad_id, int frame, int* width, int* height, byte* data)
	{
		AdRecord a = Find(p, ad_id);
		string path = FilePath(p, a);
		if (!File.Exists(path)) return -1;
		byte[] bytes = File.ReadAllBytes(path);
		(*width, *height) = (a.width, a.height);
		if (data != null) Marshal.Copy(bytes, 0, (IntPtr)data, bytes.Length);
		return bytes.Length;
	}

	public static bool lk(CommercialAdAction* p, int ad_id, IntPtr callback, void* user)
	{
		AdRecord a = Find(p, ad_id);
		string path = FilePath(p, a);
		if (!File.Exists(path)) return false;
		S(p).downloads.Add(() =>
		{
			IntPtr text = Marshal.StringToHGlobalAnsi(path);
			((delegate* unmanaged[Cdecl]<int, sbyte*, byte, void*, void>)callback)(ad_id, (sbyte*)text, Convert.ToByte(a.animated), user);
			Marshal.FreeHGlobal(text);
		});
		return true;
	}

	public static void lu(CommercialAdAction* p)
	{
		Action[] due = S(p).downloads.ToArray();
		S(p).downloads.Clear();
		foreach (Action download in due) download();
	}

	public static bool ly(CommercialAdAction* p, int ad_id)
	{
		AdRecord a = Find(p, ad_id);
		if (a == null || !a.open || Expired(a)) return false;
		a.count++;
		return true;
	}

	public static int lx(CommercialAdAction* p, int ad_id) => Find(p, ad_id)?.count ?? 0;
	public static void lw(CommercialAdAction* p, int ad_id) => Find(p, ad_id)?.open = false;
	public static bool lv(CommercialAdAction* p, int ad_id) => Find(p, ad_id) is not AdRecord a || Expired(a);

	public static AdHelper3D* lr() => New<AdHelper3D>(new BillboardState());
	public static void lj(AdHelper3D* p) => p->state.Free();
	public static int lq(AdHelper3D* p, int ad_id, float Ax, float Ay, float Az, float Bx, float By, float Bz, float Cx, float Cy, float Cz)
	{
		B(p).boards[++B(p).next] = new Billboard { ad = ad_id };
		return B(p).next;
	}

	public static void lp(AdHelper3D* p, int billboard_id) => B(p).boards.Remove(billboard_id);
	public static void lo(AdHelper3D* p) => B(p).boards.Clear();
	public static void ln(AdHelper3D* p) => B(p).clock.Stop();
	public static void lm(AdHelper3D* p) => B(p).clock.Start();

	public static void ll(AdHelper3D* p, CommercialAdAction* handler)
	{
		BillboardState b = B(p);
		long passed = b.clock.ElapsedMilliseconds - b.last;
		b.last += passed;
		foreach (Billboard board in b.boards.Values)
			for (board.ms += passed; board.ms >= 1000; board.ms -= 1000) ly(handler, board.ad);
	}
}
