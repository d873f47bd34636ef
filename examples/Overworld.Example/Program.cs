// The host's part: the game calls the start from the engine; this console program does that and prints what the game shows first.
using System;
using System.IO;
using System.Linq;
using UntamedTactics.Overworld.Domain.GameFlow;

var saveFolder = args.Length > 0 ? args[0] : "saves";
var api = OverworldBootstrapper.Start(Path.Combine(AppContext.BaseDirectory, "RuntimeData", "GameDesign.json"), saveFolder);

Console.WriteLine("Party:");
api.Heroes.ForEach(h => Console.WriteLine($"  {h.DisplayName}, level {h.Level}, kit {h.HeroKit}"));
Console.WriteLine("Vendors:");
api.Camp.Vendors.ForEach(v => Console.WriteLine($"  {v.DisplayName}: {string.Join(", ", v.Items)}"));
Console.WriteLine("Regions to visit:");
api.AvailableRegionsToVisit.ForEach(r => Console.WriteLine($"  {r.DisplayName}"));
Console.WriteLine($"Quest: {api.ActiveQuest?.DisplayName}");
