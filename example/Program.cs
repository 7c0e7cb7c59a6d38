/*
 * Exercises the ad wrapper from the command line: args[0] and args[1] go to Init, args[2] names
 * the zone and args[3] is the float ratio used to pick an ad. The chosen ad is then downloaded,
 * read, counted once directly and once through a timed billboard, closed and cleaned up.
 */
using System;
using System.Threading;
using AdManaged;

using CommercialAdAction ads = new();
// A failed Init yields -1, so the message below can tell it apart from 0, which means the zone had
// no ad.
int ad = ads.Init(args[0], args[1]) ? ads.Get_Ad_For_Zone(args[2], float.Parse(args[3])) : -1;
if (ad <= 0)
{
	Console.WriteLine(ad < 0 ? "Init failed" : "No ad for zone " + args[2]);
	return;
}
foreach (AdList f in ads.Get_Ad_Format_List_For_Zone(args[2]))
	Console.WriteLine($"format: ad {f.AdId} {f.width}x{f.height} animated {f.animated}");
bool done = false;
if (ads.Download_Ad(ad, (id, path, animated) => { Console.WriteLine($"ad {id} downloaded to {path}, animated {animated}"); done = true; }))
	while (!done) ads.Work();
Frame image = ads.Get_Ad_Image(ad);
Console.WriteLine(image == null ? "no image" : $"image {image.width}x{image.height}, {image.data.Length} bytes");
Console.WriteLine($"Add {ads.Add(ad)}, impressions {ads.Get_Ad_Impression_Counter(ad)}, expired {ads.Is_Ad_Expired(ad)}");
using AdHelper3D helper = new();
helper.Add_Ad(ad, 0, 0, 0, 1, 0, 0, 0, 1, 0);
helper.Start_Time();
// Sleeping past one second after Start_Time gives helper.Work elapsed clock time to count.
Thread.Sleep(1100);
helper.Work(ads);
Console.WriteLine("billboard impressions " + ads.Get_Ad_Impression_Counter(ad));
ads.Close_Ad(ad);
Console.WriteLine("Add after Close_Ad " + ads.Add(ad));
ads.CleanUp();
