/*
 * Extends Unit with class and kit choices, composite effects and items. Applying a kit, either
 * directly or by looking up its name in Kits, replaces the abilities, reaction and runes with the
 * kit's, leaving exactly one rune. A rune counts as a specialization rune when its
 * "Specialization" attribute is non-empty. SetSpecializationRune swaps out every such rune, and
 * DiscoverableRunes offers class-pool runes whose names are not yet held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;

namespace UntamedTactics.Overworld.Domain.GameDesign.Battle;

[Serializable]
public class Hero : Unit
{
    public List<HeroClass> Classes = new();
    public List<HeroKit> Kits = new();

    public List<CompositeEffectData> Effects = new();

    public List<Item> Items = new();

    public string HeroKit;

    public int LevelupPointsGained;


    public Rune SpecializationRune
    {
        get
        {
            return Runes.FirstOrDefault(HasSpecialization);
        }
    }

    public void ApplyKit(string kitId)
    {
        // First throws if no kit in Kits has this name.
        var kit = Kits.First(k => k.Name == kitId);
        ApplyKit(kit);
    }

    public void ApplyKit(HeroKit kit)
    {
        HeroKit = kit.Name;
        Abilities = kit.Abilities.ToList();
        ReactAbility = kit.Reaction;
        Runes = new() { kit.Rune };
      
    }

    public List<Rune> DiscoverableRunes
    {
        get
        {
            // Runes are not deduplicated across classes, so if two pools share an unheld rune name
            // it appears twice.
            return Classes.SelectMany(c => c.RunePool).Where(r => Runes.All(er => er.Name != r.Name)).ToList();
        }
    }

    public int SpecializationCount(string specialization)
    {
        // Counts both runes and abilities whose attribute equals the given string exactly, using a
        // case-sensitive Equals.
        return Runes.Count(r => HasSpecialization(r, specialization)) + Abilities.Count(a => HasSpecialization(a, specialization));
    }

    private bool HasSpecialization(DataObject ob, string specialization)
    {
        return ob.HasAttribute("Specialization") && ob.ValueOf<string>("Specialization").Equals(specialization);
    }

    private bool HasSpecialization(Rune r)
    {
        return r.HasAttribute("Specialization") && !string.IsNullOrEmpty(r.ValueOf<string>("Specialization"));
    }

    public void SetSpecializationRune(Rune r)
    {
        // Removes every specialization rune before adding, so r ends up as the only one if r
        // itself carries a specialization.
        Runes.RemoveAll(HasSpecialization);
        Runes.Add(r);
    }
}
