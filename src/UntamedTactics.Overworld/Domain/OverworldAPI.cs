/*
 * Acts as the single entry point through which overworld code reads and changes run state: the
 * current session, party and heroes, the account's campaign and progression, camp, regions,
 * quests, currencies and unlocks. Every property reads through sessionController when it is
 * called, so results always follow the session and account that are current at that moment.
 * Mutating methods change party, hero or progression data, raise the matching Action callbacks,
 * and in many cases persist through SaveSession or SaveAccount. Navigation follows a fixed order:
 * VisitRegion moves the party onto the map and to a region point, CompleteCurrentEncounter
 * resolves quests, XP and boss eligibility, and VisitCamp and VisitMap move the party between camp
 * and map. worldBuilder fills in regions, encounters, PG quests and bosses lazily along that path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Logging;
using Nest.Core.Util;
using UntamedTactics.Overworld.Domain.Enums;
using UntamedTactics.Overworld.Domain.GameDesign;
using UntamedTactics.Overworld.Domain.GameDesign.Battle;
using UntamedTactics.Overworld.Domain.GameDesign.Camp;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;
using UntamedTactics.Overworld.Domain.GameDesign.Quests;
using UntamedTactics.Overworld.Domain.GameDesign.Region;
using UntamedTactics.Overworld.Domain.GameDesign.Unit;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;
using UntamedTactics.Overworld.Domain.Other.Achievement;
using UntamedTactics.Overworld.Domain.SaveState;

namespace UntamedTactics.Overworld.Domain {
    /// <summary>
    /// Holds no run state of its own apart from the callbacks and the Debug string. Anything that
    /// looks like state, such as the current region or the active quest, is recomputed from
    /// sessionController each time it is read.
    /// </summary>
    public class OverworldAPI {
        public readonly IContentController contentController;
        public readonly IGameDataController dataController;
        public readonly LootController LootController;
        public readonly ISessionController sessionController;
        public readonly BaseAchievementsController AchievementsController;
        public readonly IWorldBuilder worldBuilder;
        /// <summary>
        /// Serves two purposes: the XP needed per gift-track level, and the flat XP granted for
        /// each battle encounter completed outside the campaign.
        /// </summary>
        private const int GiftXpPerLevel = 100;
        /// <summary>
        /// Arguments are the XP gained after any boost, the party's experience after the gain, and
        /// the party level after the gain.
        /// </summary>
        public Action<int, int, int> OnChangeExperience;
        /// <summary>
        /// Arguments are the requested delta and the new value after clamping. The delta is passed
        /// as given, even when clamping absorbs part of it.
        /// </summary>
        public Action<int, int> OnChangeStealthLevel, OnChangeThreatLevel;
        public Action<int> OnCompleteMemory;
        public Action<Quest> OnCompleteQuest;
        public Action OnCompleteSession;

        public Action<Quest> OnFinishQuest;
        /// <summary>
        /// Arguments are the change and the new total. The spend methods pass a negative change.
        /// </summary>
        public Action<int, int> OnGainUpgrades, OnGainGold, OnGainArtefacts;
        public Action<Quest> OnStartQuest;
        public Action<int> OnUpdateLives;
        /// <summary>
        /// Set to a fixed marker when CompleteCurrentEncounter starts, and not read anywhere in
        /// this class.
        /// </summary>
        public string Debug;

        public OverworldAPI(ISessionController sessionController, IGameDataController dataController, IContentController contentController,
            IWorldBuilder worldBuilder, BaseAchievementsController achievementsController) {
            this.sessionController = sessionController;
            this.dataController = dataController;
            this.worldBuilder = worldBuilder;
            this.contentController = contentController;
            AchievementsController = achievementsController;
            // Progression is evaluated here, so sessionController.Account must already exist when
            // this API is constructed.
            LootController = new LootController(contentController, Progression);
        }

        /// <summary>
        /// Campaign, Progression and Heroes dereference Account and CurrentSession with no null
        /// checks. The Active* properties below tolerate a missing session only where they use ?.
        /// </summary>
        public Campaign Campaign => sessionController.Account.Campaign;
        public Progression Progression => sessionController.Account.Progression;
        public List<Hero> Heroes => sessionController.CurrentSession.Party.Heroes;
        public Session ActiveSession => sessionController?.CurrentSession;
        public SessionSetup ActiveSessionSetup => ActiveSession?.Setup;
        public Story ActiveStory => sessionController?.CurrentSession?.Story;
        public Party ActiveParty => sessionController.CurrentSession?.Party;

        /// <summary>
        /// In a campaign session, the campaign's active quest wins. When the session is not a
        /// campaign, or the campaign has no active quest, the story's PG quest is returned instead.
        /// </summary>
        public Quest ActiveQuest {
            get {
                if (sessionController.CurrentSession.IsCampaign) {
                    if (Campaign.ActiveQuest != null) return Campaign.ActiveQuest;
                }

                return ActiveStory.PGQuest;
            }
        }

        /// <summary>
        /// The region is looked up by Name against the party's CurrentRegionName. Setting null
        /// stores an empty string, which then matches no named region.
        /// </summary>
        public Region CurrentRegion {
            get => Regions.FirstOrDefault((Region r) => r.Name == ActiveParty.CurrentRegionName);
            set => ActiveParty.CurrentRegionName = value?.Name ?? "";
        }

        public Region QuestRegion {
            get {
                if (ActiveQuest == null) return null;
                return Regions.FirstOrDefault(r => r.Name == ActiveQuest.RegionName);
            }
        }

        /// <summary>
        /// Matches the region encounter whose Encounter name equals the active quest's
        /// EncounterName. The result is null when the quest has no region or that region has no
        /// such encounter.
        /// </summary>
        public RegionEncounter QuestRegionEncounter {
            get {
                if (QuestRegion == null) return null;
                return QuestRegion?.RegionEncounters?.FirstOrDefault(e => {
                    return e.Encounter?.Name == ActiveQuest.EncounterName;
                });
            }
        }

        /// <summary>
        /// Returns null whenever the party is in camp. Otherwise it finds the region encounter
        /// whose Name equals RegionLocation, the point that VisitRegionPoint last set.
        /// </summary>
        public RegionEncounter CurrentRegionEncounter {
            get => ActiveParty.Location == PartyLocation.Camp
                ? null
                : CurrentRegion?.RegionEncounters?.FirstOrDefault(re => {
                    return re.Name == ActiveParty.RegionLocation;
                });
        }

        /// <summary>
        /// Tries candidates in order: the boss when fighting it is allowed; the current region
        /// encounter if it is still incomplete; a quest encounter matching the camp's encounter;
        /// any populated region encounter, even a completed one; the camp encounter; and finally
        /// the quest's default encounter or the first quest of the active chapter. Reading this
        /// property can have side effects through PopulateRegionEncounter.
        /// </summary>
        public Encounter CurrentEncounter {
            get {
                if (CanFightBoss()) return ActiveSession.World.LastBossEncounter;
                var quest = ActiveQuest;
                if (ActiveParty.Location != PartyLocation.Camp && CurrentRegionEncounter?.Encounter != null &&
                    !CurrentRegionEncounter.Encounter.IsComplete)
                    return CurrentRegionEncounter?.Encounter;
                // When the camp has no encounter, the comparison is made against an empty string.
                // A quest with an empty EncounterName therefore enters this branch.
                if (quest != null &&
                    quest.EncounterName.Equals(Camp.Encounter?.Name ??
                                               "")) {
                    // The data controller's default object is preferred over the camp's stored
                    // instance. The as cast yields null for objects that are not Encounters.
                    var enc = dataController.GetDefaultObjectEncounter(quest.EncounterName);
                    if (enc == null) {
                        if (Camp.Encounter != null) return Camp.Encounter;
                    }
                    else
                        return enc as Encounter;
                }

                // Outside camp this is reached only once the region encounter is already complete,
                // because incomplete ones returned earlier. In camp CurrentRegionEncounter is
                // null, so the branch is skipped.
                if (CurrentRegionEncounter != null && CurrentRegionEncounter.Encounter != null) {
                    worldBuilder.PopulateRegionEncounter(CurrentRegion, CurrentRegionEncounter);
                    return CurrentRegionEncounter?.Encounter;
                }

                if (Camp.Encounter != null) return Camp.Encounter;

                // Used when there is no quest or its encounter cannot be resolved. Falls back to
                // the encounter named by the first quest of the campaign's active chapter, even in
                // sessions that are not campaigns.
                var e = quest == null ? null : dataController.GetDefaultObjectEncounter(quest.EncounterName);
                if (e == null) {
                    e = dataController.GetDefaultObjectEncounter(Campaign.ActiveChapter.Quests[0].EncounterName);
                    return e as Encounter;
                }

                return e as Encounter;
            }
        }

        /// <summary>
        /// Guards only against a missing session. A session with no World still throws here.
        /// </summary>
        public Encounter BossEncounter => ActiveSession?.World.LastBossEncounter;

        public List<Region> AvailableRegionsToVisit {
            get { return Regions.Where(r => r.IsComplete == false).ToList(); }
        }

        /// <summary>
        /// In a campaign, the active chapter's DisableCampVisit overrides everything else.
        /// Otherwise the camp's own CanVisit flag decides.
        /// </summary>
        public bool CanVisitCamp {
            get {
                if (sessionController.CurrentSession.IsCampaign) {
                    var chapter = Campaign.ActiveChapter;
                    if (chapter != null && chapter.DisableCampVisit) {
                        return false;
                    }
                }

                return Camp.CanVisit;
            }
        }

        /// <summary>
        /// Requires a current session with a Camp, because RefreshVendors walks Camp.Vendors.
        /// </summary>
        public void Initialize() {
            RefreshVendors();
        }

        public void StartCampaignSession(int chapter = 999) {
            Campaign.SetStartingChapterTo(chapter);
        }

        public void AddBattleStats(SessionReport.BattleStats battleStats) {
            sessionController.CurrentSession.Battles.Add(battleStats);
        }

        /// <summary>
        /// Maps PC1, PC2 and PC3 to the display names of party heroes at index 0, 1 and 2. A party
        /// with fewer heroes throws on the index. Any other key comes back unchanged, and a null
        /// key gives an empty string.
        /// </summary>
        public string GetPGValue(string key) {
            if (key == null) return "";
            var v = key switch {
                "PC1" => ActiveParty?.Heroes[0].DisplayName ?? "",
                "PC2" => ActiveParty?.Heroes[1].DisplayName ?? "",
                "PC3" => ActiveParty?.Heroes[2].DisplayName ?? "",
                _ => key
            };

            // An empty display name would erase the tag from the text, so the bare key is returned
            // instead.
            if (v == "") v = key;
            Logger.Log($"[PG] Replacing {key} with {v}.");
            return v;
        }

        /// <summary>
        /// Example: "Hi [PC1]" with hero 0 named Ana becomes "Hi Ana". An unknown tag such as "[x]"
        /// loses only its brackets and becomes "x". Replace affects every occurrence, so a tag that
        /// appears twice is fully handled on its first pass.
        /// </summary>
        public string ReplacePGText(string dialogue) {
            var desc = dialogue;
            if (string.IsNullOrEmpty(desc)) return desc;
            var replacements = ConstructReplacements(desc);
            replacements.ForEach(k => {
                var clean = k.Replace("[", "").Replace("]", "");
                var v = GetPGValue(clean);
                desc = desc.Replace(k, v);
            });
            return desc;
        }

        /// <summary>
        /// Collects bracketed tokens with their brackets. A second '[' before the closing bracket
        /// restarts the token, so "[a[b]" yields "[b]", which is still a real substring. Text after
        /// a '[' with no closing ']' yields nothing. Breaking at ']' lets the outer i++ step past
        /// it.
        /// </summary>
        private static List<string> ConstructReplacements(string desc) {
            var replacements = new List<string>();
            for (var i = 0; i < desc.Length; i++) {
                if (desc[i] == '[') {
                    var s = "";
                    i++;
                    while (i < desc.Length) {
                        if (desc[i] == ']') {
                            replacements.Add("[" + s + "]");
                            break;
                        }

                        if (desc[i] == '[') {
                            s = "";
                        }
                        else
                            s += desc[i];
                        i++;
                    }
                }
            }

            return replacements;
        }

        /// <summary>
        /// Called on each party level-up and on completing Choke or End points outside the
        /// campaign.
        /// </summary>
        public void IncreaseScaling(int scaling) {
            sessionController.CurrentSession.ScalingDifficulty += scaling;
        }

        /// <summary>
        /// The hero's first kit is always offered, whatever has been unlocked, and First throws if
        /// the hero has no kits. Any further kit is added when its Name or DisplayName appears in
        /// UnlockedContent, without duplicates.
        /// </summary>
        public List<string> GetAvailableHeroKits(int heroId) {
            var availableKits = new List<string>();
            var hero = Heroes.FirstOrDefault(h => h.Id == heroId);
            if (hero == null) {
                Logger.LogWarning($"Hero {heroId} not found.");
                return availableKits;
            }

            availableKits.Add(hero.Kits.First().Name);

            hero.Kits.ForEach(k => {
                if (Progression.UnlockedContent.Contains(k.Name) || Progression.UnlockedContent.Contains(k.DisplayName)) {
                    if (availableKits.Contains(k.Name) == false) {
                        availableKits.Add(k.Name);
                    }
                }
            });

            return availableKits;
        }

        /// <summary>
        /// Only whole levels are banked, and the remainder is kept as progress. Example: 80
        /// progress plus 150 XP gives 230, which is 2 new levels with 30 progress left. The account
        /// is saved on every call.
        /// </summary>
        public void GainGiftTrackExperience(int xp) {
            var currentXp = sessionController.Account.Progression.GiftTrackXpProgress;
            var totalXp = currentXp + xp;
            var newlevels = totalXp / GiftXpPerLevel;
            sessionController.Account.Progression.GiftTrackXpProgress = totalXp % GiftXpPerLevel;
            sessionController.Account.Progression.GiftTrackLevels += newlevels;
            sessionController.SaveAccount();
        }

        /// <summary>
        /// The boost multiplies by 1.2 and truncates, so 7 XP becomes 8. At most one level is
        /// gained per call. Example: 80 of 100 plus 50 becomes level +1 with 30 XP. Any excess
        /// above the next MaxExperience stays stored in Experience.
        /// </summary>
        public void GainExperience(int xp) {
            if (xp == 0) return;
            
            if (Progression.XPBoost) xp = (int) (xp * 1.2);
            
            Logger.Log($"[Experience] Gained {xp} XP.");
            var currentXp = sessionController.CurrentSession.Party.Experience;
            var currentLvl = sessionController.CurrentSession.Party.Level;
            var currentMaxXp = sessionController.CurrentSession.Party.MaxExperience;

            if (currentXp + xp >= currentMaxXp) {
                var xpOver = currentXp + xp - currentMaxXp;
                sessionController.CurrentSession.Party.Experience = xpOver;
                sessionController.CurrentSession.Party.Level++;
                IncreaseScaling(1);
                // On a level-up, the second argument is the leftover XP after the level. In the
                // other branch it is the new running total.
                OnChangeExperience?.Invoke(xp, xpOver, sessionController.CurrentSession.Party.Level);
            }
            else {
                sessionController.CurrentSession.Party.Experience += xp;
                OnChangeExperience?.Invoke(xp, sessionController.CurrentSession.Party.Experience,
                    sessionController.CurrentSession.Party.Level);
            }
        }

        /// <summary>
        /// Builds two pools, neutral and class, leaving out abilities the hero already has by Name,
        /// and orders each with Randomize. Each pick takes the front of one pool, so every
        /// candidate is consumed even when it is skipped as a name duplicate. The result can be
        /// shorter than count once both pools run dry.
        /// </summary>
        public List<AbilityData> GetHeroAbilityChoices(int heroId, int count = 3) {
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            var neutralAbilityChoices = contentController.NeutralAbilityPool.Distinct()
                .Where(a => hero.Abilities.All(ab => ab.Name != a.Name)).Randomize().ToList();
            var classAbilityChoices = hero.Classes.SelectMany(c => c.AbilityPool)
                .Where(a => hero.Abilities.All(ab => ab.Name != a.Name)).Distinct().Randomize().ToList();
            var resultChoices = new List<AbilityData>();
            while (resultChoices.Count < count) {
                if (!neutralAbilityChoices.Any() && !classAbilityChoices.Any()) break;
                // When RNG.Range returns below 30, a neutral pick is attempted. If the neutral
                // pool is empty, the class pool is used instead. If the class pool is empty and
                // the roll was not neutral, nothing is added and the loop rolls again.
                var neutralAbility = RNG.Range(0, 100) < 30;
                AbilityData newAbility = null;
                if (neutralAbility && neutralAbilityChoices.Any()) {
                    newAbility = neutralAbilityChoices.First();
                    neutralAbilityChoices.RemoveAt(0);
                }
                else if (classAbilityChoices.Any()) {
                    newAbility = classAbilityChoices.First();
                    classAbilityChoices.RemoveAt(0);
                }

                if (newAbility != null && resultChoices.All(c => c.Name != newAbility.Name)) {
                    resultChoices.Add(newAbility);
                }
            }

            return resultChoices;
        }

        public List<AbilityData> GetHeroReactionChoices(int heroId) {
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            // Returns one entry per class, in class order, for the reaction picker.
            // MakeReactionSelectionOnHero then looks the choice up by Id in this same set.
            return hero.Classes.Select(c => c.Reaction).ToList();
        }

        public void MakeReactionSelectionOnHero(int heroId, int reactionId) {
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            var newReact = hero.Classes.Select(c => c.Reaction).First(r => r.Id == reactionId);
            hero.ReactAbility = newReact;
        }

        public void AddPassiveOnHero(int heroId, CompositeEffectData passive, int passiveToRemove = -1) {
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            hero.Effects.Add(passive);
        }

        /// <summary>
        /// Returns up to three distinct discoverable runes, in the order Randomize produces.
        /// </summary>
        public List<Rune> GetHeroRuneChoices(int heroId) {
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            return hero.DiscoverableRunes.Distinct().Randomize().Take(3).ToList();
        }

        public void AddAbilityOnHero(AbilityData abilityData, int heroId) {
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            hero.Abilities.Add(abilityData);
        }

        /// <summary>
        /// If oldAbilityData is not in the list, nothing is removed, but the new ability is still
        /// appended.
        /// </summary>
        public void ReplaceAbilityOnHero(AbilityData newAbilityData, AbilityData oldAbilityData, int heroId) {
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            hero.Abilities.Remove(oldAbilityData);
            AddAbilityOnHero(newAbilityData, heroId);
        }

        /// <summary>
        /// For each attribute-gain entry, the gain is the base value from the default hero data
        /// times the multiplier times RNG.Range(85, 125) / 100, truncated. Example: base Health
        /// 100, multiplier 0.35, roll 90 gives 31. Gains below 1 are skipped. The hero's original
        /// value becomes current value plus gain, and Level goes up by one.
        /// </summary>
        public Dictionary<string, int> LevelUpHeroSequence(int heroId) {
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            var gains = new Dictionary<string, int>();
            var statGains = hero.AttributeGainsOnLevelup.AttributeGains.Randomize().ToList();
            // The default object must be a Hero. Any other type makes the as cast null, and
            // reading baseValue then fails.
            var heroBaseData = dataController.GetDefaultObject(hero.Name) as Hero;
            foreach (var s in statGains) {
                var name = s.Name.ToString();
                var m = GetLevelupMultiplier(name);
                if (m == 0) continue;
                var baseValue = heroBaseData.ValueOf<int>(name);
                var currentValue = hero.ValueOf<int>(name);
                var per = RNG.Range(85, 125) / 100.0;
                var result = (int) (baseValue * (m * per));
                if (result < 1) continue;
                // When the same attribute appears in several entries, those gains add up in the
                // reported dictionary.
                if (gains.ContainsKey(name)) gains[name] += result;
                else gains.Add(name, result);
                hero.AttributeOf(name).Value.SetOriginalValue(currentValue + result);
            }

            hero.Level += 1;

            return gains;
        }

        /// <summary>
        /// Only Health, MaxHealth, CritChance, Speed, Attack and Defense grow. CritDamage and any
        /// unlisted attribute return 0, which LevelUpHeroSequence skips.
        /// </summary>
        private double GetLevelupMultiplier(string attribute) {
            var m = 0.0;
            switch (attribute) {
                case "Health":
                case "MaxHealth":
                    m = 0.35;
                    break;
                case "CritChance":
                    m = 0.05;
                    break;
                case "CritDamage":
                    m = 0.00;
                    break;
                case "Speed":
                case "Attack":
                case "Defense":
                    m = 0.20;
                    break;
                default:
                    m = 0;
                    break;
            }

            return m;
        }

        public int GetStealthLevel() {
            return sessionController.CurrentSession.Party.Stealth;
        }

        /// <summary>
        /// The value is kept within 0..100. Example: stealth 95 plus 10 stores 100 and reports (10,
        /// 100).
        /// </summary>
        public void ChangeStealthLevel(int val) {
            sessionController.CurrentSession.Party.Stealth += val;
            sessionController.CurrentSession.Party.Stealth =
                Mathf.Clamp(sessionController.CurrentSession.Party.Stealth, 0, 100);
            OnChangeStealthLevel?.Invoke(val, sessionController.CurrentSession.Party.Stealth);
        }

        public int GetThreatLevel() {
            return sessionController.CurrentSession.Party.Threat;
        }

        public void ChangeThreatLevel(int val) {
            sessionController.CurrentSession.Party.Threat += val;
            sessionController.CurrentSession.Party.Threat =
                Mathf.Clamp(sessionController.CurrentSession.Party.Threat, 0, 100);
            OnChangeThreatLevel?.Invoke(val, sessionController.CurrentSession.Party.Threat);
        }

        /// <summary>
        /// All or nothing: the result is empty when count is not positive or the pool holds fewer
        /// than count entries. Gifts are unlocked on the account and loaded into content, but the
        /// account is not saved here.
        /// </summary>
        public List<string> UnlockGifts(int count = 2) {
            if (count <= 0) return new List<string>();
            var pool = GiftPool;
            if (pool == null || pool.Count < count) return new List<string>();
            var gifts = GiftPool.Randomize().Take(count).ToList();
            sessionController.Account.Unlock(gifts);
            contentController.LoadContent(gifts);
            return gifts;
        }

        /// <summary>
        /// Returns an empty string when no gift could be unlocked.
        /// </summary>
        public string UnlockGift() {
            var result = UnlockGifts(1);
            if (result == null || !result.Any()) return "";
            return result[0];
        }

        /// <summary>
        /// Recomputed on every read. Union removes duplicates between locked abilities and locked
        /// loot, and Except removes anything already unlocked.
        /// </summary>
        public List<string> GiftPool => contentController.LockedAbilities
            .Union(contentController.LockedLootItems).Except(contentController.UnlockedContent).ToList();

        /// <summary>
        /// The name is unlocked before the effect is applied. The account is saved only after
        /// EnableUpgrade, so the effect's progression changes are persisted too.
        /// </summary>
        public void UnlockUpgrade(Upgrade upgrade) {
            sessionController.Account.Unlock(upgrade.Name);
            contentController.LoadContent(upgrade.Name);
            EnableUpgrade(upgrade);
            sessionController.SaveAccount();
        }

        /// <summary>
        /// Returns false without touching the account when the recipe is already unlocked.
        /// Otherwise it returns Account.Unlock's result, and loads content and saves only when that
        /// result is true.
        /// </summary>
        public bool UnlockCraftingRecipe(LootItem item) {
            if (contentController.UnlockedCraftingRecipes.Contains(item)) return false;
            var result = sessionController.Account.Unlock(item.Name);
            if (result) {
                contentController.LoadContent(item.Name);
                sessionController.SaveAccount();
            }

            return result;
        }

        /// <summary>
        /// Changes progression only and does not save; UnlockUpgrade saves afterwards. The rarity
        /// cases only ever raise a limit to Epic or Rare. The remaining cases assign their value
        /// directly.
        /// </summary>
        public void EnableUpgrade(Upgrade upgrade) {
            switch (upgrade.Effect) {
                case Upgrade.UpgradeEffect.UnlockSpecific: {
                    sessionController.Account.Unlock(upgrade.UnlockId);
                    contentController.LoadContent(upgrade.UnlockId);
                    break;
                }
                case Upgrade.UpgradeEffect.MerchantVendorEpicRarity:
                    if (Progression.VendorItemMaxRarity < Rarity.Epic) Progression.VendorItemMaxRarity = Rarity.Epic;
                    if (Progression.VendorGemMaxRarity < Rarity.Epic) Progression.VendorGemMaxRarity = Rarity.Epic;
                    break;
                case Upgrade.UpgradeEffect.RunesmithVendorEpicRarity:
                    if (Progression.VendorRuneMaxRarity < Rarity.Epic) Progression.VendorRuneMaxRarity = Rarity.Epic;
                    if (Progression.VendorTomeMaxRarity < Rarity.Epic) Progression.VendorTomeMaxRarity = Rarity.Epic;
                    break;
                case Upgrade.UpgradeEffect.LootGoldGain:
                    // AwardGold adds amount × 0.1 × GoldBoost, so a value of 2 means +20% on
                    // positive awards.
                    Progression.GoldBoost = 2;
                    break;
                case Upgrade.UpgradeEffect.LootEncounterRunesTomes:
                    if (Progression.EncounterRuneMinRarity < Rarity.Rare)
                        Progression.EncounterRuneMinRarity = Rarity.Rare;
                    if (Progression.EncounterTomeMinRarity < Rarity.Rare)
                        Progression.EncounterTomeMinRarity = Rarity.Rare;
                    break;
                case Upgrade.UpgradeEffect.LootEncounterGemsPotions:
                    if (Progression.EncounterItemMinRarity < Rarity.Rare)
                        Progression.EncounterItemMinRarity = Rarity.Rare;
                    if (Progression.EncounterGemMinRarity < Rarity.Rare)
                        Progression.EncounterGemMinRarity = Rarity.Rare;
                    break;
                case Upgrade.UpgradeEffect.MapRerollReward1:
                    // Raises the limit to at least 1 and never lowers it. The next case assigns 2
                    // outright.
                    if (Progression.MaxRewardRerolls < 1) Progression.MaxRewardRerolls = 1;
                    break;
                case Upgrade.UpgradeEffect.MapRerollReward3:
                    Progression.MaxRewardRerolls = 2;
                    break;
                case Upgrade.UpgradeEffect.PartyXPBoost:
                    Progression.XPBoost = true;
                    break;
                case Upgrade.UpgradeEffect.MerchantInventory1:
                    Progression.MerchantInventoryBonus = 1;
                    break;
                case Upgrade.UpgradeEffect.MerchantInventory2:
                    Progression.MerchantInventoryBonus = 2;
                    break;
                case Upgrade.UpgradeEffect.RunesmithInventory1:
                    Progression.RunesmithInventoryBonus = 1;
                    break;
                case Upgrade.UpgradeEffect.RunesmithInventory2:
                    Progression.RunesmithInventoryBonus = 2;
                    break;
                case Upgrade.UpgradeEffect.RuneSlot1:
                    Progression.RuneSlotBonus = 1;
                    break;
                case Upgrade.UpgradeEffect.RuneSlot2:
                    Progression.RuneSlotBonus = 2;
                    break;
                case Upgrade.UpgradeEffect.AbilitySlot1:
                    Progression.AbilitySlotBonus = 1;
                    break;
                case Upgrade.UpgradeEffect.AbilitySlot2:
                    Progression.AbilitySlotBonus = 2;
                    break;
                case Upgrade.UpgradeEffect.TributeChest1:
                    Progression.TributeChestGoldLoot = true;
                    break;
                case Upgrade.UpgradeEffect.TributeChest2:
                    Progression.TributeChestAllLoot = true;
                    break;
                case Upgrade.UpgradeEffect.TributeChest3:
                    Progression.TributeChestMinRarity = Rarity.Rare;
                    break;
                default:
                    Logger.LogWarning($"Upgrade {upgrade} is not setup!");
                    break;
            }
        }

        /// <summary>
        /// A hero holds 2 + RuneSlotBonus runes; with a bonus of 1, the fourth rune is refused with
        /// a warning. Achievement progress is added on every equip that leaves all of this hero's
        /// runes at Epic, Legendary or Elite, or every party hero with at least two runes.
        /// </summary>
        public void EquipRune(Rune rune, int heroId) {
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);

            if (hero.Runes.Count >= 2 + Progression.RuneSlotBonus) {
                Logger.LogWarning("[Runes] Too many Runes already on current Hero!");
                return;
            }

            hero.Runes.Add(rune);
            if (hero.Runes.TrueForAll(r =>
                r.Rarity == Rarity.Epic || r.Rarity == Rarity.Legendary || r.Rarity == Rarity.Elite)) {
                AchievementsController.ProgressAchievement(AchievementType.FullEpicRunesSingleChar, 1);
            }

            if (ActiveParty.Heroes.TrueForAll(h => h.Runes.Count > 1)) {
                AchievementsController.ProgressAchievement(AchievementType.FullRunesParty, 1);
            }
        }

        /// <summary>
        /// Swaps by Id only when that Id is present. Unlike EquipRune, this path does no slot check
        /// and gives no achievement progress.
        /// </summary>
        public void ReplaceRune(Rune runeNew, int runeOld, int heroId) {
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            if (hero.Runes.Exists(r => r.Id == runeOld)) {
                hero.Runes.Remove(hero.Runes.First(r => r.Id == runeOld));
                hero.Runes.Add(runeNew);
            }
        }

        /// <summary>
        /// Presence is checked by Id, but Remove uses the Rune object itself. The warning fires
        /// when no rune with that Id is equipped.
        /// </summary>
        public void ReplaceRune(Rune runeNew, Rune runeOld, int heroId) {
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            if (hero.Runes.Exists(r => r.Id == runeOld.Id)) hero.Runes.Remove(runeOld);
            else {
                Logger.LogWarning("[Runes] Too many Runes already on current Hero!");
                return;
            }

            hero.Runes.Add(runeNew);
            if (hero.Runes.TrueForAll(r =>
                r.Rarity == Rarity.Epic || r.Rarity == Rarity.Legendary || r.Rarity == Rarity.Elite)) {
                AchievementsController.ProgressAchievement(AchievementType.FullEpicRunesSingleChar, 1);
            }

            if (ActiveParty.Heroes.TrueForAll(h => h.Runes.Count > 1)) {
                AchievementsController.ProgressAchievement(AchievementType.FullRunesParty, 1);
            }
        }

        /// <summary>
        /// The ability is matched by DisplayName or Name and stores the gem's Name. First throws
        /// when the hero has no such ability.
        /// </summary>
        public void EquipGem(Gem gem, int heroId, string abilityId) {
            Logger.Log($"[OverworldAPI] Hero {heroId} equipped gem {gem.Name} on ability {abilityId}");
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            var ability = hero.Abilities.First(a => a.DisplayName == abilityId || a.Name == abilityId);
            ability.Gem = gem.Name;

            // Achievement progress is added on every equip that leaves all of the hero's abilities
            // holding a gem.
            if (hero.Abilities.TrueForAll(a => string.IsNullOrEmpty(a.Gem) == false)) {
                AchievementsController.ProgressAchievement(AchievementType.FullGemsSingleChar, 1);
            }
        }

        public void UnequipGem(Gem gem, int heroId, string abilityId) {
            Logger.Log($"[OverworldAPI] Hero {heroId} unequipped gem {gem.Name} on ability {abilityId}");
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            var ability = hero.Abilities.First(a => a.DisplayName == abilityId || a.Name == abilityId);
            ability.Gem = null;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so vendor.BuyItem runs only after the price was spent.
        /// The result is true only when both steps succeed.
        /// </summary>
        public bool BuyItem(Vendor vendor, LootItem item) {
            return SpendCurrency(item.BuyPrice) && vendor.BuyItem(item.Name);
        }

        public void UnequipRune(int runeId, int heroId) {
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            hero.Runes.Remove(hero.Runes.First(r => r.Id == runeId));
        }


        /// <summary>
        /// A hero carries a single item: any existing items are cleared before the new one is
        /// added.
        /// </summary>
        public void EquipItem(Item item, int heroId) {
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            if (hero.Items.Count > 0) {
                hero.Items.Clear();
            }

            hero.Items.Add(item);
            if (ActiveParty.Heroes.TrueForAll(h => h.Items.Any())) {
                AchievementsController.ProgressAchievement(AchievementType.FullConsumablesParty, 1);
            }
        }

        public void ReplaceItem(Item itemNew, Item itemOld, int heroId) {
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            hero.Items.Remove(itemOld);
            // The old item has already been removed when this throws, so a hero holding a
            // different item loses itemOld.
            if (hero.Items.Count > 0) throw new InvalidOperationException("Too many Items on this Hero!");
            hero.Items.Add(itemNew);
        }

        public void UnequipItem(int itemId, int heroId) {
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            if (hero.Items.Exists(i => i.Id == itemId)) hero.Items.RemoveAll(i => i.Id == itemId);
        }

        /// <summary>
        /// Applies the tome's effects as hero modifiers, with no record kept of the tome itself.
        /// </summary>
        public void LootTome(int heroId, Tome tome) {
            var hero = sessionController.CurrentSession.Party.Heroes.First(h => h.Id == heroId);
            hero.AddModifiers(tome.Effects);
        }

        #region Economy

        /// <summary>
        /// Gold goes through AwardGold, so boosts, the non-campaign bonus and achievements all
        /// apply. Upgrades are saved by AwardUpgrades; Artefacts are not saved here.
        /// </summary>
        public void AwardCurrency(Cost cost) {
            switch (cost.CostCurrency) {
                case Currency.Gold:
                    AwardGold(cost.Amount);
                    break;
                case Currency.Upgrades:
                    AwardUpgrades(cost.Amount);
                    break;
                case Currency.Artefacts:
                    AwardArtefacts(cost.Amount);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Supports Gold only. Every other currency throws.
        /// </summary>
        public void AwardCurrencyNoModifiers(Cost cost) {
            switch (cost.CostCurrency) {
                case Currency.Gold:
                    AwardGoldNoModifier(cost.Amount);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Adds gold with no boost, no non-campaign bonus, no achievement check and no save.
        /// </summary>
        public void AwardGoldNoModifier(int amount, bool applyBonuses = true) {
            sessionController.CurrentSession.Party.Gold += amount;
            OnGainGold?.Invoke(amount, sessionController.CurrentSession.Party.Gold);
        }

        public void AwardArtefacts(int amount) {
            sessionController.Account.Progression.Artefacts += amount;
            OnGainArtefacts?.Invoke(amount, sessionController.Account.Progression.Artefacts);
        }

        public int GetArtefacts() {
            return sessionController.Account.Progression.Artefacts;
        }

        /// <summary>
        /// Has no lower bound, so the total can go negative. SpendCurrency guards against that with
        /// HasCurrency first.
        /// </summary>
        public void SpendArtefacts(int amount) {
            sessionController.Account.Progression.Artefacts -= amount;
            OnGainArtefacts?.Invoke(-amount, sessionController.Account.Progression.Artefacts);
            sessionController.SaveAccount();
        }

        public void AwardUpgrades(int amount) {
            sessionController.Account.Progression.Upgrades += amount;
            OnGainUpgrades?.Invoke(amount, sessionController.Account.Progression.Upgrades);
            sessionController.SaveAccount();
        }

        public int GetUpgrades() {
            return sessionController.Account.Progression.Upgrades;
        }

        public void SpendUpgrades(int amount) {
            sessionController.Account.Progression.Upgrades -= amount;
            OnGainUpgrades?.Invoke(-amount, sessionController.Account.Progression.Upgrades);
            sessionController.SaveAccount();
        }

        /// <summary>
        /// Example: 100 gold with GoldBoost 2 becomes 100 + 20 = 120, then ×1.25 outside the
        /// campaign for 150. Negative amounts skip the boost but still get the non-campaign
        /// multiplier. CollectGold300 progresses on every award that leaves gold at 300 or more.
        /// </summary>
        public void AwardGold(int amount, bool applyBonuses = true) {
            if (amount > 0 && Progression.GoldBoost > 0 && applyBonuses)
                amount = (int) (amount + amount * 0.1 * Progression.GoldBoost);
            if (sessionController.CurrentSession.IsCampaign == false) amount = (int) (amount * 1.25f);
            sessionController.CurrentSession.Party.Gold += amount;
            if (ActiveParty.Gold >= 300)
                AchievementsController.ProgressAchievement(AchievementType.CollectGold300, 1);
            OnGainGold?.Invoke(amount, sessionController.CurrentSession.Party.Gold);
        }

        public int GetGold() {
            return sessionController.CurrentSession.Party.Gold;
        }

        /// <summary>
        /// No lower bound is checked here. The session is saved immediately.
        /// </summary>
        public void SpendGold(int amount) {
            sessionController.CurrentSession.Party.Gold -= amount;
            OnGainGold?.Invoke(-amount, sessionController.CurrentSession.Party.Gold);
            sessionController.SaveSession();
        }

        public int GetCurrency(Currency currency) {
            switch (currency) {
                case Currency.Gold:
                    return GetGold();
                case Currency.Upgrades:
                    return GetUpgrades();
                case Currency.Artefacts:
                    return GetArtefacts();
                default:
                    throw new ArgumentOutOfRangeException(nameof(currency), currency, null);
            }
        }

        /// <summary>
        /// Unknown currencies return false, so SpendCurrency rejects them before its switch runs.
        /// </summary>
        public bool HasCurrency(Cost cost) {
            switch (cost.CostCurrency) {
                case Currency.Gold:
                    return GetGold() >= cost.Amount;
                case Currency.Upgrades:
                    return GetUpgrades() >= cost.Amount;
                case Currency.Artefacts:
                    return GetArtefacts() >= cost.Amount;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks affordability first and returns false without changing anything. Each spend
        /// method already saves, and the save after it repeats that write.
        /// </summary>
        public bool SpendCurrency(Cost cost) {
            if (HasCurrency(cost) == false) return false;
            switch (cost.CostCurrency) {
                case Currency.Gold:
                    SpendGold(cost.Amount);
                    sessionController.SaveSession();
                    break;
                case Currency.Upgrades:
                    SpendUpgrades(cost.Amount);
                    sessionController.SaveAccount();
                    break;
                case Currency.Artefacts:
                    SpendArtefacts(cost.Amount);
                    sessionController.SaveAccount();
                    break;
                default:
                    throw new ArgumentOutOfRangeException($"[OverworldAPI] Unknown currency");
            }

            return true;
        }

        #endregion

        #region Camp

        /// <summary>
        /// Built fresh on each read, so adding to the returned list does not change the camp.
        /// </summary>
        public List<Building> UnlockedBuildings =>
            sessionController.CurrentSession.Camp.Buildings.Where(b => b.Unlocked).ToList();

        public Camp Camp => sessionController.CurrentSession.Camp;
        public List<Building> AllBuildings => sessionController.CurrentSession.Camp.Buildings;

        /// <summary>
        /// Matched by Name and throws if nothing matches. The ByDisplayName variant below matches
        /// DisplayName instead.
        /// </summary>
        public void UnlockBuilding(string id) {
            var building = AllBuildings.First(b => b.Name == id);
            building.Unlocked = true;
        }

        public void UnlockBuildingByDisplayName(string id) {
            var building = AllBuildings.First(b => b.DisplayName == id);
            building.Unlocked = true;
        }

        #endregion

        #region World

        public List<Region> Regions => sessionController.CurrentSession.World.Regions;

        public Region GetRegionById(int id) {
            return Regions.FirstOrDefault((Region r) => r.Id == id);
        }

        public Region GetRegionByName(string name) {
            if (string.IsNullOrEmpty(name)) return null;
            // Accepts either the internal Name or the DisplayName. Null or empty input returns
            // null without searching.
            return Regions.FirstOrDefault((Region r) => r.Name == name || r.DisplayName == name);
        }

        #endregion

        /// <summary>
        /// In a campaign, an incomplete region belonging to the active quest blocks completion
        /// outright. Otherwise at least RegionsRequired regions must be complete; with 3 required,
        /// 3 complete is enough. A missing setup makes the nullable comparison false.
        /// </summary>
        public bool AreAllRegionsComplete() {
            if (sessionController.CurrentSession.IsCampaign && ActiveQuest != null &&
                ActiveQuest.RegionName != null &&
                ActiveQuest.RegionName != "" &&
                Regions.Exists(r => r.Name == ActiveQuest.RegionName)) {
                var reg = Regions.First(r => r.Name == ActiveQuest.RegionName);
                if (reg != null && reg.IsComplete == false) return false;
            }

            return Regions.Count(r => r.IsComplete) >= ActiveSessionSetup?.RegionsRequired;
        }

        /// <summary>
        /// A campaign quest tied to a camp building never allows the boss. A campaign with an
        /// active quest allows it when that quest is the last boss or when the regions are
        /// complete. Every other case depends only on the regions.
        /// </summary>
        public bool CanFightBoss() {
            if (sessionController.CurrentSession.IsCampaign && ActiveQuest != null && ActiveQuest.BuildingName != null &&
                ActiveQuest.BuildingName != "") {
                return false;
            }

            else if (sessionController.CurrentSession.IsCampaign && Campaign.ActiveQuest != null)
                return Campaign.ActiveQuest.IsLastBoss || AreAllRegionsComplete();
            return AreAllRegionsComplete();
        }

        /// <summary>
        /// Walks the active chapter's quests in order, skipping completed ones, and collects
        /// consecutive quests in this region. It stops at the first incomplete quest that is
        /// elsewhere or is the last boss. Example: done A(R1), B(R1), C(R1), D(R2) gives [B, C].
        /// </summary>
        public List<Quest> GetQuestChainInRegion(string regionName) {
            var quests = new List<Quest>();
            if (sessionController.CurrentSession.IsCampaign == false) return quests;
            if (Campaign.ActiveChapter == null || Campaign.ActiveQuest.RegionName != regionName) return quests;
            var chapter = Campaign.ActiveChapter;
            if (chapter == null) return quests;
            foreach (var q in chapter.Quests) {
                if (q.IsComplete) continue;
                if (q.RegionName == regionName && !q.IsLastBoss) {
                    quests.Add(q);
                }
                else {
                    return quests;
                }
            }

            return quests;
        }

        #region Quest

        /// <summary>
        /// Only raises OnStartQuest. Quest state and the campaign are left unchanged.
        /// </summary>
        public void StartQuest(Quest quest) {
            OnStartQuest?.Invoke(quest);
        }

        public void CompleteCurrentRegionEncounter(bool checkForBoss = true) {
            // The null-conditional assignment does nothing when the party is not at a region
            // point.
            CurrentRegionEncounter?.IsRewarded = true;

            // Reaching the End point leaves the region: location and region name are cleared and
            // camp visits reopen. After this, CurrentRegionEncounter is null, so the check must
            // come before the clearing.
            if (CurrentRegionEncounter?.Location == "End") {
                ActiveParty.RegionLocation = "";
                ActiveParty.CurrentRegionName = "";
                Camp.CanVisit = true;
                Logger.Log("[Region] Region Completed.");
            }

            if (checkForBoss) {
                if (CanFightBoss()) {
                    GenerateBossEncounter();
                }
            }
        }

        /// <summary>
        /// Replaces any previous boss encounter unconditionally. Callers guard this with
        /// CanFightBoss.
        /// </summary>
        public void GenerateBossEncounter() {
            var boss = worldBuilder.GenerateBossEncounter();
            ActiveSession.World.LastBossEncounter = boss;
        }

        /// <summary>
        /// Both getters are read into locals before anything changes, because completing a quest
        /// can clear the party's region and location, which would change what they return.
        /// </summary>
        public void CompleteCurrentEncounter() {
            Debug = "Completing encounter";
            var currentRegionEncounter = CurrentRegionEncounter;
            var currentEncounter = CurrentEncounter;
            var finishedChapter = false;
            // Reads the property again rather than the snapshot, which also re-runs its lookup and
            // any PopulateRegionEncounter side effect.
            if (CurrentEncounter == null) {
                Logger.Log("[Quest] No CurrentEncounter found somehow.");
                return;
            }

            // Campaign encounters grant their own ExperienceValue. Outside the campaign, only
            // battle encounters grant XP, a flat GiftXpPerLevel, and Choke and End points each add
            // one scaling step.
            if (sessionController.CurrentSession.IsCampaign)
                GainExperience(currentEncounter.ExperienceValue);
            else {
                if (currentEncounter is BattleEncounter) GainExperience(GiftXpPerLevel);
                if (currentRegionEncounter?.Location == "Choke") IncreaseScaling(1);
                if (currentRegionEncounter?.Location == "End") IncreaseScaling(1);
            }

            var activeQuest = ActiveQuest;
            // Quest handling runs only when the completed encounter is the one the active quest
            // points at, matched by name.
            if (activeQuest != null && activeQuest.EncounterName == currentEncounter.Name) {
                Logger.Log($"[Quest] Reached ActiveQuest check for {currentEncounter.DisplayName}.");
                if (sessionController.CurrentSession.IsCampaign) {
                    Logger.Log($"[Quest] Campaign is not completed.");
                    var currentChapter = Campaign.ActiveChapter;
                    // Captured before anything is completed, so it is true only when the chapter
                    // was still open. This keeps chapter rewards from being granted twice.
                    var chapterIsRewarded = !currentChapter.IsComplete;
                    finishedChapter = currentChapter == Campaign.Chapters.Last();
                    var storyActiveQuest = sessionController.CurrentSession.Story.Campaign.ActiveQuest;
                    activeQuest.IsComplete = true;
                    Logger.Log($"[Quest] Quest completed.");

                    if (currentChapter != null && activeQuest != null) {
                        // Mirrors completion onto the story campaign's active quest when it is the
                        // same object and still open.
                        if (storyActiveQuest != null && activeQuest == storyActiveQuest &&
                            storyActiveQuest.IsComplete == false) {
                            Logger.Log($"[Quest] Backup Campaign Completion.");
                            storyActiveQuest.IsComplete = true;
                        }


                        // The chapter closes only when the last-boss quest is also the chapter's
                        // final quest by Name. CampaignChaptersUnlocked is then set to that
                        // chapter's number.
                        if (activeQuest.IsLastBoss &&
                            activeQuest.Name == currentChapter.Quests.Last().Name) {
                            Logger.Log($"[Quest] Last Boss done, double-checking Chapter end.");
                            if (chapterIsRewarded && currentChapter != null) {
                                sessionController.Account.Progression.CampaignChaptersUnlocked =
                                    currentChapter.ChapterNumber;
                                if (!currentChapter.IsComplete) currentChapter.CompleteChapter();
                                var s = sessionController.CurrentSession.Story.Campaign.ActiveChapter;
                                if (s != null && !s.IsComplete && currentChapter.Name == s.Name) {
                                    sessionController.Account.Progression.CampaignChaptersUnlocked =
                                        sessionController.CurrentSession.Story.Campaign.ActiveChapter.ChapterNumber;
                                    sessionController.CurrentSession.Story.Campaign.ActiveChapter.CompleteChapter();
                                }
                            }
                        }
                    }
                    else if (finishedChapter) {
                        Logger.Log("[Quest] Current Chapter is Last Chapter.");
                    }

                    Logger.Log($"[Quest] Backup Campaign Completion.");

                    CheckCampaignAchievements();

                    // Rewards are unlocked only on the transition from open to complete during
                    // this call.
                    if (currentChapter != null &&
                        (chapterIsRewarded && currentChapter.IsComplete)) {
                        sessionController.Account.Unlock(currentChapter.Rewards);
                    }
                }
                else {
                    activeQuest.IsComplete = true;
                }

                Logger.Log($"[Quest] Quest done: {activeQuest.IsComplete}");
                // Any non-empty ChoiceUnlock is recorded on the account campaign with value 0.
                if (activeQuest.ChoiceUnlock != "") sessionController.Account.Campaign.AddChoice(activeQuest.ChoiceUnlock, 0);

                // FinishesRegion takes precedence over FinishesRun and IsLastBoss. CurrentRegion
                // is read before the region name is cleared, because afterwards the lookup would
                // return null.
                if (activeQuest.FinishesRegion) {
                    CurrentRegion.ForceComplete = true;
                    ActiveParty.RegionLocation = "";
                    ActiveParty.CurrentRegionName = "";
                    Camp.CanVisit = true;
                    if (CanFightBoss()) {
                        GenerateBossEncounter();
                    }
                }
                else if (activeQuest.FinishesRun || activeQuest.IsLastBoss) {
                    Logger.Log("[Quest] Is Finishing run..");
                    Regions.ForEach(r => r.ForceComplete = true);
                    ActiveSession.ForceComplete = true;
                    ActiveParty.RegionLocation = "";
                    ActiveParty.CurrentRegionName = "";

                    Logger.Log("[Quest] Run finished.");
                }

                OnCompleteQuest?.Invoke(activeQuest);
            }

            currentEncounter.IsComplete = true;
            // The stored boss is matched by Name, because CurrentEncounter may return a different
            // instance.
            if (sessionController.CurrentSession.World.LastBossEncounter != null &&
                currentEncounter.Name == sessionController.CurrentSession.World.LastBossEncounter.Name)
                sessionController.CurrentSession.World.LastBossEncounter.IsComplete = true;
            // RunDeathless applies only to runs that are not campaigns, are complete, and had zero
            // hero deaths.
            if (sessionController.CurrentSession.IsCampaign == false && ActiveSession.IsComplete &&
                ActiveParty.HeroDeaths == 0) {
                AchievementsController.ProgressAchievement(AchievementType.RunDeathless, 1);
            }

            // The account and the session are both persisted, since quest, chapter and unlock
            // changes live on the account while the encounter and party live in the session.
            sessionController.SaveAccount();
            sessionController.SaveSession();
        }

        #endregion

        #region Session

        /// <summary>
        /// Ends the run in memory only. The caller must save the session.
        /// </summary>
        public void ForceCompleteSession() {
            ActiveSession.ForceComplete = true;
            ActiveParty.RegionLocation = "";
            ActiveParty.CurrentRegionName = "";
            Regions.ForEach(r => r.ForceComplete = true);
        }

        public void CompleteAllRegions() {
            Regions.ForEach(r => r.ForceComplete = true);
        }

        /// <summary>
        /// Awards only the highest matching tier. Example: 3 chapters unlocked progresses
        /// CompleteChapter3 alone.
        /// </summary>
        private void CheckCampaignAchievements() {
            var chaptersUnlocked = sessionController.Account.Progression.CampaignChaptersUnlocked;
            if (chaptersUnlocked > 3) {
                AchievementsController.ProgressAchievement(AchievementType.CompleteChapter4, 1);
            }
            else if (chaptersUnlocked > 2) {
                AchievementsController.ProgressAchievement(AchievementType.CompleteChapter3, 1);
            }
            else if (chaptersUnlocked > 1) {
                AchievementsController.ProgressAchievement(AchievementType.CompleteChapter2, 1);
            }
            else if (chaptersUnlocked > 0) {
                AchievementsController.ProgressAchievement(AchievementType.CompleteChapter1, 1);
            }
        }

        /// <summary>
        /// Unlike CheckCampaignAchievements, this awards every tier up to the count. Example: 3
        /// unlocked progresses chapters 3, 2 and 1.
        /// </summary>
        public void CheckForAllCampaignCompletionAchievements() {
            var chaptersUnlocked = sessionController.Account.Progression.CampaignChaptersUnlocked;
            if (chaptersUnlocked > 3) {
                AchievementsController.ProgressAchievement(AchievementType.CompleteChapter4, 1);
            }

            if (chaptersUnlocked > 2) {
                AchievementsController.ProgressAchievement(AchievementType.CompleteChapter3, 1);
            }

            if (chaptersUnlocked > 1) {
                AchievementsController.ProgressAchievement(AchievementType.CompleteChapter2, 1);
            }

            if (chaptersUnlocked > 0) {
                AchievementsController.ProgressAchievement(AchievementType.CompleteChapter1, 1);
            }
        }

        #endregion
        
        #region Campaign

        public Quest GetQuest(string id) {
            // Returns the live active quest when its Name matches. Otherwise it returns the data
            // controller's default definition.
            if (ActiveQuest?.Name == id) return ActiveQuest;
            return dataController.GetDefaultQuest(id);
        }

        public void ResetCampaign() {
            Campaign.Reset();
            sessionController.SaveAccount();
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Example: with MaxRewardRerolls 2, rerolls are allowed at counter 0 and 1 and refused at
        /// 2.
        /// </summary>
        public bool RewardRerollIsEnabled() {
            return sessionController.Account.Progression.MaxRewardRerolls > ActiveParty.RerollCounter;
        }

        /// <summary>
        /// Does nothing when rerolls are exhausted, and does not save.
        /// </summary>
        public void RewardReroll() {
            if (RewardRerollIsEnabled()) {
                ActiveParty.RerollCounter++;
            }
        }

        /// <summary>
        /// The location must be set first, because CurrentRegionEncounter looks up this point. The
        /// party must not be in camp and the point must exist; otherwise CurrentRegionEncounter is
        /// null and this dereference throws.
        /// </summary>
        public void VisitRegionPoint(string name) {
            ActiveParty.RegionLocation = name;
            if (CurrentRegionEncounter.Encounter == null) {
               worldBuilder.PopulateRegionEncounter(CurrentRegion, CurrentRegionEncounter);
            }

            sessionController.SaveSession();
        }

        /// <summary>
        /// Runs in order: load the first incomplete chapter, move the party onto the map in this
        /// region, create a PG quest when no campaign quest is pending, populate the region if it
        /// is empty, then enter its Start point. Location is set to Map before VisitRegionPoint,
        /// because CurrentRegionEncounter is null in camp.
        /// </summary>
        public void VisitRegion(string regionName) {
            Campaign.LoadFirstIncompleteChapter();
            ActiveParty.Location = PartyLocation.Map;
            ActiveParty.CurrentRegionName = regionName;
            // A PG quest is generated for every non-campaign visit. In the campaign, one is
            // generated only when there is no active quest or it is finished or is the last boss.
            if (sessionController.CurrentSession.IsCampaign == false || (ActiveQuest == null || ActiveQuest.IsComplete || ActiveQuest.IsLastBoss)) {
                Logger.Log("Generating PG quest");
                ActiveStory.PGQuest = worldBuilder.GeneratePGQuest(CurrentRegion);
            }

            if (CurrentRegion.RegionEncounters == null || !CurrentRegion.RegionEncounters.Any()) {
                worldBuilder.PopulateRegion(CurrentRegion);
            }

            VisitRegionPoint(CurrentRegion.Start.Name);
            sessionController.SaveSession();
        }

        /// <summary>
        /// Clears the region before reading ActiveQuest. When the quest belongs to a camp building,
        /// its encounter is loaded into the camp. Vendors are restocked and a new tribute chest is
        /// generated on every visit.
        /// </summary>
        public void VisitCamp() {
            ActiveParty.Location = PartyLocation.Camp;
            ActiveParty.RegionLocation = "";
            ActiveParty.CurrentRegionName = "";
            var quest = ActiveQuest;
            if (quest != null) {
                if (string.IsNullOrEmpty(quest.BuildingName) == false) {
                    Camp.Encounter = dataController.GetDefaultObject(quest.EncounterName) as Encounter;
                }
            }

            RefreshVendors();
            Camp.TributeChest = LootController.GenerateTributeChest();
            sessionController.SaveSession();
        }

        public void CompleteCampEncounter() {
            if (Camp.Encounter != null) Camp.Encounter.IsComplete = true;
        }

        /// <summary>
        /// Leaving for the map closes camp access; it reopens at a region's End point or when a
        /// quest finishes its region. The tribute-loot flag is reset so the next camp chest can be
        /// looted.
        /// </summary>
        public void VisitMap() {
            ActiveParty.Location = PartyLocation.Map;
            ActiveParty.HasLootedTribute = false;
            Camp.CanVisit = false;
            if (CanFightBoss()) {
                GenerateBossEncounter();
            }
            sessionController.SaveSession();
        }

        public void VisitBattle() {
            ActiveParty.Location = PartyLocation.Battle;
            sessionController.SaveSession();
        }

        /// <summary>
        /// Stock extras depend on the bonus level. Merchant gets one extra gem at bonus 1 and one
        /// extra item at bonus 2. Runesmith gets one extra tome at bonus 1 and one extra rune at
        /// bonus 2. Example: merchant bonus 2 gives gem 1 and item 1. Other vendors get zero
        /// extras.
        /// </summary>
        public void RefreshVendors() {
            var merchBonus = sessionController.Account.Progression.MerchantInventoryBonus;
            var runesCount = sessionController.Account.Progression.RunesmithInventoryBonus;

            Camp.Vendors.ForEach(v => {
                var itemCount = 0;
                var runeCount = 0;
                var gemCount = 0;
                var tomeCount = 0;
                if (v.VendorId == "Merchant") {
                    if (merchBonus > 0) {
                        gemCount++;
                    }

                    if (merchBonus > 1) {
                        itemCount++;
                    }
                }

                if (v.VendorId == "Runesmith") {
                    if (runesCount > 0) {
                        tomeCount++;
                    }

                    if (runesCount > 1) {
                        runeCount++;
                    }
                }

                v.RefreshStock(LootController, gemCount, runeCount, itemCount, tomeCount);
            });
        }

        #endregion
    }
}
