/*
 * Each test gets a fresh temp folder holding ads.txt and a two-byte file f, plus a
 * CommercialAdAction initialized on that folder and disposed afterwards. The list puts ads 1 and 2
 * in zone a and ads 3 and 4 in zone b. Ad 3's expiry is past, and ad 4 names a file that is never
 * written. The tests cover Init failures, zone ids, ratio choice, deferred download callbacks,
 * image bytes, impression counting and billboard timing.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using AdManaged;
using Xunit;

public class AdTests : IDisposable
{
	readonly string dir = Directory.CreateDirectory(Path.GetTempPath() + Guid.NewGuid()).FullName;
	readonly CommercialAdAction ads = new();

	public AdTests()
	{
		File.WriteAllText(dir + "/ads.txt", "1 a 800 600 0 2099-01-01 f\n2 a 400 400 1 2099-01-01 f\n\n3 b 1 1 0 2000-01-01 f\n4 b 2 1 0 2099-01-01 none");
		File.WriteAllBytes(dir + "/f", new byte[] { 1, 2 });
		Assert.True(ads.Init("hash", dir));
	}

	public void Dispose() => ads.Dispose();

	[Fact]
	public void Init_needs_a_hash_and_an_ad_list()
	{
		Assert.Equal(1, ads.Init("hash", dir, 100));
		// An empty hash fails, and so does a folder with no ads.txt.
		Assert.False(ads.Init("", dir) || ads.Init("hash", dir + "/none"));
		Directory.SetCurrentDirectory(dir);
		Assert.True(ads.Init("hash"));
	}

	[Fact]
	public void Zones_list_formats_and_give_the_nearest_ratio_not_expired()
	{
		Assert.Equal("1 800 600 False,2 400 400 True", string.Join(",", ads.Get_Ad_Format_List_For_Zone("a").Select(a => $"{a.AdId} {a.width} {a.height} {a.animated}")));
		Assert.Empty(ads.Get_Ad_Format_List_For_Zone("c"));
		Assert.Equal(new[] { 1, 2, 0 }, new[] { "a", "b", "c" }.Select(ads.Get_Zone_Id));
		// For ratio 1.3, ad 1 at 800/600 ≈ 1.33 is nearer than ad 2 at 1.0, and at ratio 1 ad 2
		// wins. In zone b, ad 3 matches 1 exactly but is expired, so ad 4 at 2.0 is picked.
		Assert.Equal(new[] { 1, 2, 4, 0 }, new[] { ads.Get_Ad_For_Zone("a", 1.3f), ads.Get_Ad_For_Zone(1, 1), ads.Get_Ad_For_Zone("b", 1), ads.Get_Ad_For_Zone("c", 1) });
		Assert.Equal(new[] { false, true, true }, new[] { 1, 3, 9 }.Select(ads.Is_Ad_Expired));
	}

	[Fact]
	public void Download_calls_back_once_on_Work()
	{
		string seen = "";
		Assert.True(ads.Download_Ad(2, (id, path, animated) => seen += $"{id} {path} {animated};"));
		// Ad 4's file is missing and ad 9 does not exist, so neither download starts.
		Assert.False(ads.Download_Ad(4, null) || ads.Download_Ad(9, null));
		Assert.Equal("", seen);
		ads.Work();
		// The second Work must not repeat the callback, so seen holds one entry.
		ads.Work();
		Assert.Equal($"2 {dir}/f True;", seen);
	}

	[Fact]
	public void Image_holds_the_file()
	{
		Assert.Equal((800, 600, 2), (ads.Get_Ad_Image(1, 5).width, ads.Get_Ad_Image(1).height, ads.Get_Ad_Image(1).data[1]));
		Assert.Null(ads.Get_Ad_Image(4));
	}

	[Fact]
	public void Impressions_count_for_open_ads_until_CleanUp()
	{
		// Add fails until Get_Ad_For_Zone has opened the ad.
		Assert.False(ads.Add(1));
		ads.Get_Ad_For_Zone("a", 1.3f);
		Assert.True(ads.Add(1));
		ads.Close_Ad(1);
		Assert.False(ads.Add(1));
		Assert.Equal((1, 0), (ads.Get_Ad_Impression_Counter(1), ads.Get_Ad_Impression_Counter(9)));
		ads.CleanUp();
		Assert.Equal((0, 0), (ads.Get_Zone_Id("a"), ads.Get_Ad_Impression_Counter(1)));
	}

	[Fact]
	public void Billboards_count_each_second_of_running_clock()
	{
		using AdHelper3D helper = new();
		ads.Get_Ad_For_Zone("a", 1.3f);
		Assert.Equal((1, 2), (helper.Add_Ad(1, 0, 0, 0, 1, 0, 0, 0, 1, 0), helper.Add_Ad(1, 0, 0, 0, 1, 0, 0, 0, 1, 0)));
		Thread.Sleep(1100);
		// The clock has not been started, so this Work counts nothing.
		helper.Work(ads);
		helper.Start_Time();
		Thread.Sleep(1100);
		helper.Stop_Time();
		helper.Remove_Ad(2);
		// About 1100 ms ran while the clock was started, giving board 1 one impression. Board 2
		// was removed first.
		helper.Work(ads);
		Thread.Sleep(1100);
		helper.Work(ads);
		Assert.Equal(1, ads.Get_Ad_Impression_Counter(1));
		helper.Start_Time();
		helper.Clear();
		Thread.Sleep(1100);
		// Clear left no boards, so the running clock adds no impressions.
		helper.Work(ads);
		Assert.Equal(1, ads.Get_Ad_Impression_Counter(1));
	}
}
