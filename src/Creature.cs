using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// A living (or machine) creature of the village: villagers, animals, machines and the elder. It
/// has its definition, a UID, traits (its definition's plus dynamic ones), tags, tag links to
/// other creatures and special states; it eats, can fall sick and die.
///
/// It moves through courses: lists of MovementBehaviour steps (each on its own child object) played
/// one after the other. When it has nothing to do it plays its free course (wandering, by kind).
/// Events pause it, take control of it and let it go again.
/// </summary>
public class Creature : GameWorldElement, IGameplayElement
{
    public enum RidingType
    {
        Sitting,
    }

    /// <summary>
    /// What is saved of a creature (the handler writes every creature's).
    /// </summary>
    [Serializable]
    public class SaveData
    {
        public int UID;
        public int defID;
        public string givenName;
        public float posX;
        public float posY;
        public bool dead;
        public DeathType deathType;
        public bool free = true;
        public WorkAction occupiedAction = WorkAction.NONE;
        public int homeBuildingUID;
        public int homeTerrainIndex = -1;
        public int age;
        public int childTurnsLeft;
        public int daysInVillage;
        public int turnsHungry;
        public bool markedForKillingAtNight;
        public int[] specialStateIDs = new int[0];
        public int[] specialStateTurns = new int[0];
        public SavedTrait[] dynamicTraits = new SavedTrait[0];
        public string[] tagTraitNames = new string[0];
        public TagLink[] tagLinks = new TagLink[0];

        // Villagers only.
        public int jobDefID;
        public int classDefID;
        public int raceDefID;
        public int morphDefID;
        public int vipDefID;
        public int lastJobDefID;
    }

    /// <summary>
    /// A dynamic trait as saved: the trait's unique name, its parameters and the turns it still lasts.
    /// </summary>
    [Serializable]
    public class SavedTrait
    {
        public string traitName;
        public int[] parameters = new int[0];
        public int duration;
    }

    #region Statics

    /// <summary>
    /// Inputs of GemFunc, set by the caller before counting gems.
    /// </summary>
    public static ResourceType GemFuncParam1;
    public static ScaleDefinition GemFuncParam2;
    public static bool GemFuncParam3;

    /// <summary>
    /// Whether a gem counts for the current count: of the resource type GemFuncParam1 (Res), or
    /// of the scale GemFuncParam2 in the direction GemFuncParam3 (Scale).
    /// </summary>
    public static bool GemFunc(Resource gem, GemFuncType gemFuncType)
    {
        if (gem == null || gem.type == null)
        {
            return false;
        }
        switch (gemFuncType)
        {
            case GemFuncType.Res:
                return gem.type == GemFuncParam1;
            case GemFuncType.Scale:
                return GemFuncParam2 != null && gem.MatchesScale(GemFuncParam2, GemFuncParam3);
        }
        return false;
    }

    private static Resource _deadSerenityGem;

    /// <summary>
    /// The gem an animal's death weighs on the village with (under the elder trait
    /// MalusOnAnimalDeath): one bad gem of the first scale resource that lowers a scale.
    /// </summary>
    public static Resource deadSerenityGem
    {
        get
        {
            if (_deadSerenityGem == null || _deadSerenityGem.type == null)
            {
                ResourceType type = DefinitionsHelper.GetAllDefinitions<ResourceType>()
                    .FirstOrDefault(x => x.IsScale && x.lowersScale);
                _deadSerenityGem = new Resource(type, 1);
            }
            return _deadSerenityGem;
        }
    }

    #endregion

    #region State

    public CreatureDefinition definition;
    public SaveData saveData = new SaveData();

    public BuildingDwelling homeBuilding;
    public MapTerrain homeTerrain;
    public Ref<Building> placedInsideBuilding;

    /// <summary>
    /// Not occupied by any building or action.
    /// </summary>
    public bool _isFree = true;

    public List<CreatureSpecialStateLogic> specialStates = new List<CreatureSpecialStateLogic>();

    /// <summary>
    /// The creatures a movement aims at (for example, the one it walks to).
    /// </summary>
    public List<Creature> targetAnimCreatures;

    public bool DEBUG_MOVEMENT;

    private readonly DynamicTraits dynamicTraits = new DynamicTraits();
    private readonly List<ParameterizedTrait> tags = new List<ParameterizedTrait>();
    private readonly HashSet<string> shownIcons = new HashSet<string>();
    private readonly List<ParameterizedTrait> allTraitsCache = new List<ParameterizedTrait>();

    public int UID
    {
        get { return saveData.UID; }
    }

    public int GetUID()
    {
        return saveData.UID;
    }

    public GameElementDefinition Definition
    {
        get { return definition; }
    }

    public bool IsMachine
    {
        get { return definition != null && definition.isMachine; }
    }

    public virtual bool IsElder
    {
        get { return false; }
    }

    public bool Free
    {
        get { return _isFree && IsAlive; }
    }

    public bool Busy
    {
        get { return !_isFree; }
    }

    public WorkAction OccupiedAction
    {
        get { return saveData.occupiedAction; }
    }

    public bool IsAlive
    {
        get { return !saveData.dead; }
    }

    public bool IsDead()
    {
        return saveData.dead;
    }

    public bool IsDead(DeathType deathType)
    {
        return saveData.dead && saveData.deathType == deathType;
    }

    public bool IsMarkedForKillingAtNight
    {
        get { return saveData.markedForKillingAtNight; }
    }

    /// <summary>
    /// It will be killed in the night's animation (it no longer counts in the stock).
    /// </summary>
    public bool IsMarkedForAnimatedKilling
    {
        get { return saveData.markedForKillingAtNight; }
    }

    /// <summary>
    /// A young one: of a definition with the child trait.
    /// </summary>
    public virtual bool IsChild
    {
        get
        {
            TraitDefinition childTrait = Game.I != null && Game.I.creaturesHandler != null ? Game.I.creaturesHandler.childTrait : null;
            return definition != null && childTrait != null && definition.HasTrait(childTrait);
        }
    }

    public bool IsAdult
    {
        get { return !IsChild; }
    }

    /// <summary>
    /// It stands on a tile of the village (not outside the map).
    /// </summary>
    public bool InVillage
    {
        get { return CurrentTerrainBelow != null || IsInside; }
    }

    #endregion

    #region Creation

    /// <summary>
    /// Gives the creature its definition and a new UID (the handler calls it once, on creation).
    /// </summary>
    public virtual void Initialise(CreatureDefinition def, int uid)
    {
        definition = def;
        saveData.UID = uid;
        saveData.defID = def != null ? def.ID : 0;
        if (string.IsNullOrEmpty(saveData.givenName))
        {
            saveData.givenName = def != null ? def.name : "Creature";
        }
        name = (def != null ? def.name : "Creature") + "_" + uid;
    }

    /// <summary>
    /// Fills the save data with what is not kept there while playing.
    /// </summary>
    public virtual void WriteSaveData(List<MapTerrain> terrains)
    {
        saveData.defID = definition != null ? definition.ID : 0;
        saveData.posX = tr.position.x;
        saveData.posY = tr.position.y;
        saveData.free = _isFree;
        saveData.homeBuildingUID = homeBuilding != null ? homeBuilding.UID : 0;
        saveData.homeTerrainIndex = homeTerrain != null && terrains != null ? terrains.IndexOf(homeTerrain) : -1;
        saveData.specialStateIDs = specialStates.Select(s => s.cssDef.ID).ToArray();
        saveData.specialStateTurns = specialStates.Select(s => s.lastingTurns).ToArray();
        saveData.dynamicTraits = dynamicTraits.Pairs.Where(p => p.ptr != null && p.ptr.trait != null)
            .Select(p => new SavedTrait { traitName = p.ptr.trait.UNIQUE_ENTITY_ID, parameters = p.ptr.parameters ?? new int[0], duration = p.duration })
            .ToArray();
        saveData.tagTraitNames = tags.Where(t => t.trait != null).Select(t => t.trait.UNIQUE_ENTITY_ID).ToArray();
    }

    /// <summary>
    /// After loading the save data: states, traits, tags, home and place come back.
    /// </summary>
    public virtual void ReadSaveData(List<MapTerrain> terrains)
    {
        _isFree = saveData.free;
        SetPos(new Vector3(saveData.posX, saveData.posY, tr.position.z));
        gameObject.SetActive(!IsDead(DeathType.Disappear));

        specialStates.Clear();
        if (saveData.specialStateIDs != null)
        {
            for (int i = 0; i < saveData.specialStateIDs.Length; i++)
            {
                CreatureSpecialStateDefinition css = Game.I.specialStatesHandler.GetCSSByID(saveData.specialStateIDs[i]);
                if (css == null)
                {
                    continue;
                }
                int turns = saveData.specialStateTurns != null && i < saveData.specialStateTurns.Length ? saveData.specialStateTurns[i] : -1;
                specialStates.Add(new CreatureSpecialStateLogic(css, turns));
            }
        }

        List<TraitDefinition> allTraits = DefinitionsHelper.GetAllDefinitions<TraitDefinition>();
        dynamicTraits.Clear();
        tags.Clear();
        if (saveData.dynamicTraits != null)
        {
            foreach (var st in saveData.dynamicTraits)
            {
                TraitDefinition trait = allTraits.FirstOrDefault(x => x.UNIQUE_ENTITY_ID == st.traitName);
                if (trait == null)
                {
                    continue;
                }
                ParameterizedTrait ptr = new ParameterizedTrait(trait, st.parameters ?? new int[0]);
                dynamicTraits.Add(ptr, st.duration);
                if (saveData.tagTraitNames != null && saveData.tagTraitNames.Contains(st.traitName))
                {
                    tags.Add(ptr);
                }
            }
        }

        homeTerrain = terrains != null && saveData.homeTerrainIndex >= 0 && saveData.homeTerrainIndex < terrains.Count
            ? terrains[saveData.homeTerrainIndex]
            : null;
        if (homeTerrain != null && !homeTerrain.CurrentSpawnedCreatures.Contains(this))
        {
            homeTerrain.AddSpawnedCreature(this);
        }
        if (saveData.homeBuildingUID != 0)
        {
            BuildingDwelling dwelling = Game.I.buildingsHandler.currentBuildings
                .FirstOrDefault(b => b != null && b.UID == saveData.homeBuildingUID) as BuildingDwelling;
            if (dwelling != null)
            {
                dwelling.AddToHome(this);
            }
        }
    }

    #endregion

    #region Names

    public string OwnName(bool forceNoColor = false)
    {
        if (!string.IsNullOrEmpty(saveData.givenName) && (definition == null || saveData.givenName != definition.name))
        {
            return saveData.givenName;
        }
        return definition != null ? definition.GetPrettyName(forceNoColor) : name;
    }

    public override string ToString()
    {
        return name;
    }

    #endregion

    #region Traits and tags

    public void AddDynamicTrait(ParameterizedTrait ptr, int duration = 0)
    {
        if (ptr == null || ptr.trait == null)
        {
            return;
        }
        dynamicTraits.Add(ptr, duration);
        MustRecomputeFood = true;
        RefreshTraitsUI();
    }

    /// <summary>
    /// The traits of the creature's definition (and, for villagers, of its job, class...), then
    /// its dynamic ones.
    /// </summary>
    public virtual List<ParameterizedTrait> GetAllTraits()
    {
        allTraitsCache.Clear();
        if (definition != null)
        {
            allTraitsCache.AddRange(definition.AllTraits.r);
        }
        for (int i = 0; i < dynamicTraits.Pairs.Count; i++)
        {
            allTraitsCache.Add(dynamicTraits.Pairs[i].ptr);
        }
        return new List<ParameterizedTrait>(allTraitsCache);
    }

    public bool HasTrait(TraitDefinition trait)
    {
        if (trait == null)
        {
            return false;
        }
        List<ParameterizedTrait> all = GetAllTraits();
        for (int i = 0; i < all.Count; i++)
        {
            if (all[i] != null && SameTrait(all[i].trait, trait))
            {
                return true;
            }
        }
        return false;
    }

    private static bool SameTrait(TraitDefinition a, TraitDefinition b)
    {
        if (a == null || b == null)
        {
            return false;
        }
        return a == b || (a.ID == b.ID && a.GetType() == b.GetType());
    }

    public int NTags
    {
        get { return tags.Count; }
    }

    public bool HasTag(TraitDefinition tagTrait)
    {
        if (tagTrait == null)
        {
            return false;
        }
        for (int i = 0; i < tags.Count; i++)
        {
            if (SameTrait(tags[i].trait, tagTrait))
            {
                return true;
            }
        }
        return false;
    }

    public void AddTag(TraitDefinition tagTrait)
    {
        if (tagTrait == null)
        {
            return;
        }
        AddTagTrait(tagTrait.DefaultParameterized);
    }

    public void AddTag(TraitDefinition tagTrait, int level, GameElementDefinition gedTarget, GameElementDefinition gedCondition, LabelDefinition labelDef = null)
    {
        if (tagTrait == null)
        {
            return;
        }
        AddTagTrait(new ParameterizedTrait(tagTrait, level, gedTarget, gedCondition, labelDef));
    }

    private void AddTagTrait(ParameterizedTrait ptr)
    {
        if (ptr == null || HasTag(ptr.trait))
        {
            return;
        }
        tags.Add(ptr);
        AddDynamicTrait(ptr);
    }

    public virtual void RefreshTraitsUI()
    {
    }

    public override void Pulse(PulseType pulseType = PulseType.Neutral)
    {
    }

    public void PulseFocus()
    {
        Pulse(PulseType.Neutral);
    }

    #endregion

    #region Tag links

    public TagLink[] CurrentTagLinks
    {
        get { return saveData.tagLinks ?? (saveData.tagLinks = new TagLink[0]); }
    }

    public bool HasTagLink(int labelId)
    {
        TagLink[] links = CurrentTagLinks;
        for (int i = 0; i < links.Length; i++)
        {
            if (links[i].labelId == labelId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds a link to another creature; isTarget says which side of it this creature is on.
    /// </summary>
    public void AddTagLink(TagLink tagLink, bool isTarget = true)
    {
        tagLink.isTarget = isTarget;
        List<TagLink> links = new List<TagLink>(CurrentTagLinks);
        links.RemoveAll(l => l.labelId == tagLink.labelId && l.otherId == tagLink.otherId);
        links.Add(tagLink);
        saveData.tagLinks = links.ToArray();
    }

    public void RemoveTagLink(int labelId, int otherId = 0)
    {
        saveData.tagLinks = CurrentTagLinks.Where(l => !(l.labelId == labelId && (otherId == 0 || l.otherId == otherId))).ToArray();
    }

    #endregion

    #region Special states

    public bool HasSpecialState(CreatureSpecialStateDefinition css)
    {
        return css != null && specialStates.Any(s => s.cssDef == css);
    }

    public bool HasAnySpecialState(Alignment alignment)
    {
        if (alignment == Alignment.None)
        {
            return specialStates.Count > 0;
        }
        return specialStates.Any(s => s.cssDef.alignment == alignment);
    }

    public CreatureSpecialStateLogic GetSpecialState(CreatureSpecialStateDefinition css)
    {
        return specialStates.FirstOrDefault(s => s.cssDef == css);
    }

    public bool CanParticipateInEvents()
    {
        return IsAlive && !specialStates.Any(s => s.cssDef.cannotParticipateInEvents);
    }

    /// <summary>
    /// Puts the creature in a special state. forcedDuration above 0 sets its turns; otherwise the
    /// definition's (negative: until cured) apply. A creature immune through a trait is not
    /// affected. Returns whether the state was added.
    /// </summary>
    public bool AddSpecialState(CreatureSpecialStateDefinition css, int forcedDuration = -1, bool loading = false, bool applyAddedEffects = true, bool notify = true)
    {
        if (css == null || !IsAlive)
        {
            return false;
        }
        CreatureSpecialStateLogic existing = GetSpecialState(css);
        int duration = forcedDuration > 0 ? forcedDuration : css.defaultTurnsDuration;
        List<ParameterizedTrait> traits = GetAllTraits();
        if (duration > 0)
        {
            for (int i = 0; i < traits.Count; i++)
            {
                duration += traits[i].SSModifier(css);
            }
            duration = Mathf.Max(1, duration);
        }
        if (existing != null)
        {
            existing.lastingTurns = duration;
            return false;
        }
        specialStates.Add(new CreatureSpecialStateLogic(css, duration));
        if (applyAddedEffects)
        {
            OnSpecialStateAdded(css);
        }
        if (notify && !loading && !css.skipNotification)
        {
            ShowIcon(css.name);
        }
        return true;
    }

    public bool AddSpecialState(string cssName, int forcedDuration = -1)
    {
        CreatureSpecialStateDefinition css = Game.I.specialStatesHandler.GetCSSByName(cssName);
        if (css == null)
        {
            Debug.LogError("No creature special state named " + cssName);
            return false;
        }
        return AddSpecialState(css, forcedDuration);
    }

    protected virtual void OnSpecialStateAdded(CreatureSpecialStateDefinition css)
    {
        if (css.cannotWork && !_isFree)
        {
            OnCannotWorkAnymore();
        }
    }

    protected virtual void OnCannotWorkAnymore()
    {
    }

    /// <summary>
    /// Cures the creature of the state.
    /// </summary>
    public void RemoveSpecialState(CreatureSpecialStateDefinition css)
    {
        CreatureSpecialStateLogic logic = GetSpecialState(css);
        if (logic == null)
        {
            return;
        }
        specialStates.Remove(logic);
        HideIcon(css.name);
        if (css == Game.I.specialStatesHandler.HungryCSS)
        {
            saveData.turnsHungry = 0;
        }
    }

    public bool CannotBeCuredFrom(CreatureSpecialStateDefinition css)
    {
        List<ParameterizedTrait> traits = GetAllTraits();
        for (int i = 0; i < traits.Count; i++)
        {
            if (traits[i].CannotBeCuredFromSS(css))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// One turn of every special state: the ones that end go (killing the creature when their
    /// definition says so), the ones that spread may pass to another creature of the same kind.
    /// </summary>
    public void UpdateSpecialStatesTurn(List<Creature> others)
    {
        for (int i = specialStates.Count - 1; i >= 0; i--)
        {
            CreatureSpecialStateLogic logic = specialStates[i];
            if (logic.cssDef.expandsToOthers && others != null && CRandom.I.RollControlled(logic.cssDef.expansionChance))
            {
                Creature other = others.LWhere(o => o != this && o.IsAlive && o.definition == definition && !o.HasSpecialState(logic.cssDef)).ChooseOne(true);
                if (other != null)
                {
                    other.AddSpecialState(logic.cssDef);
                }
            }
            if (!logic.UpdateTurn())
            {
                specialStates.RemoveAt(i);
                HideIcon(logic.cssDef.name);
                if (logic.cssDef.willKillAtEnd)
                {
                    Kill();
                    return;
                }
            }
        }
    }

    #endregion

    #region Food

    /// <summary>
    /// Set when a trait changes what the creature eats.
    /// </summary>
    public bool MustRecomputeFood = true;

    private readonly List<ResourceType> yesFood = new List<ResourceType>();
    private readonly List<ResourceType> noFood = new List<ResourceType>();

    protected virtual ResourceType BaseFood
    {
        get { return null; }
    }

    /// <summary>
    /// What the creature may eat: its base food and whatever its traits add, minus what they
    /// forbid.
    /// </summary>
    public List<ResourceType> GetEdibleFood()
    {
        if (MustRecomputeFood)
        {
            MustRecomputeFood = false;
            yesFood.Clear();
            noFood.Clear();
            if (BaseFood != null)
            {
                yesFood.Add(BaseFood);
            }
            List<ParameterizedTrait> traits = GetAllTraits();
            for (int i = 0; i < traits.Count; i++)
            {
                traits[i].UpdateEating(yesFood, noFood);
            }
            yesFood.RemoveAll(f => f == null || noFood.Contains(f));
        }
        return yesFood;
    }

    public virtual bool NeedsFood
    {
        get { return IsAlive && !IsMachine; }
    }

    /// <summary>
    /// The food eaten a day: one, two for a creature that eats more.
    /// </summary>
    public int FoodPortions
    {
        get { return GetAllTraits().Any(t => t.trait is EatsMore_CreatureTrait) ? 2 : 1; }
    }

    /// <summary>
    /// The turns of hunger that kill: two, twice as many when hunger's malus is halved.
    /// </summary>
    public int DeadlyHungryTurns
    {
        get { return GetAllTraits().Any(t => t.trait is HalvedHungerMalus_CreatureTrait) ? 4 : 2; }
    }

    /// <summary>
    /// The creature eats its portions of one food it may eat: they are taken from the stock
    /// (reserved and spent at once, through the type's substitute if it has one). Without any it
    /// goes hungry: hungry for its deadly turns, it dies. Returns whether it ate.
    /// </summary>
    public bool Eat()
    {
        if (!NeedsFood)
        {
            return true;
        }
        List<ResourceType> edible = GetEdibleFood();
        for (int i = 0; i < edible.Count; i++)
        {
            ResourceType food = edible[i];
            if (Game.I.resourcesHandler.CanPayFor(food, FoodPortions))
            {
                Game.I.resourcesHandler.Reserve(food, FoodPortions);
                Game.I.resourcesHandler.HandleCommitReserved(food, FoodPortions);
                RemoveSpecialState(Game.I.specialStatesHandler.HungryCSS);
                saveData.turnsHungry = 0;
                return true;
            }
        }
        if (edible.Count == 0)
        {
            return true;
        }
        saveData.turnsHungry++;
        if (saveData.turnsHungry >= DeadlyHungryTurns)
        {
            Kill();
        }
        else
        {
            AddSpecialState(Game.I.specialStatesHandler.HungryCSS);
        }
        return false;
    }

    #endregion

    #region Occupation

    public void SetFree()
    {
        _isFree = true;
        saveData.occupiedAction = WorkAction.NONE;
        HideIcon("work");
    }

    public void SetOccupied(WorkAction action)
    {
        _isFree = false;
        saveData.occupiedAction = action;
    }

    public bool HasHome()
    {
        return homeBuilding != null;
    }

    public bool IsHomeless()
    {
        return homeBuilding == null && homeTerrain == null;
    }

    /// <summary>
    /// The terrain the creature belongs to: its home's, else the tile it was spawned on.
    /// </summary>
    public MapTerrain CurrentHomeTerrain
    {
        get
        {
            if (homeBuilding != null)
            {
                return homeBuilding.terrain;
            }
            return homeTerrain;
        }
    }

    /// <summary>
    /// The tile of the village under the creature (null off the village).
    /// </summary>
    public MapTerrain CurrentTerrainBelow
    {
        get
        {
            if (Game.I == null || Game.I.mapController == null)
            {
                return null;
            }
            return Game.I.mapController.GetTerrainSelectable(MovementBehaviour.ToVillagePos(tr.position)) as MapTerrain;
        }
    }

    public void OnPlacedInside(bool placedIn)
    {
        if (placedIn)
        {
            InterruptCourse();
            Building b = placedInsideBuilding.reference;
            if (b != null)
            {
                SetPos(b.transform.position);
                EnterBuilding(b);
            }
        }
        else
        {
            ExitBuilding();
            if (!movementsPaused)
            {
                PerformNewFreeCourse();
            }
        }
    }

    private bool stayOutside;

    /// <summary>
    /// While set, the creature does not go inside buildings (events keep it in view).
    /// </summary>
    public void StayOutside(bool choice)
    {
        stayOutside = choice;
        if (choice)
        {
            ExitBuilding();
        }
    }

    #endregion

    #region Death

    /// <summary>
    /// The creature dies: its course stops, it leaves its home, work and tile, and its corpse
    /// stays (CreaturesHandler keeps dead villagers until buried).
    /// </summary>
    public void Kill()
    {
        Die(DeathType.Death);
    }

    /// <summary>
    /// The creature leaves the village for good and is no longer seen. A villager stays in the lists
    /// as gone (dead by DeathType.Disappear), as the villagers' counts and filters ask for the
    /// disappeared ones; any other creature is removed.
    /// </summary>
    public void Disappear(bool withAnimation = true)
    {
        Die(DeathType.Disappear);
        if (this is Pipo)
        {
            gameObject.SetActive(false);
            return;
        }
        FinalDestroy();
    }

    protected virtual void Die(DeathType deathType)
    {
        if (saveData.dead)
        {
            return;
        }
        saveData.dead = true;
        saveData.deathType = deathType;
        saveData.markedForKillingAtNight = false;
        InterruptCourse();
        StopSpeaking();
        specialStates.Clear();
        SetAnimation(AnimChoice.Idle, false);
        if (homeBuilding != null)
        {
            homeBuilding.RemoveFromHome(this);
        }
        if (homeTerrain != null)
        {
            homeTerrain.RemoveSpawnedCreature(this);
            homeTerrain = null;
        }
        if (placedInsideBuilding.isSet && placedInsideBuilding.reference != null)
        {
            placedInsideBuilding.reference.RemovePlacedInside(this);
        }
        OnDeath();
        if (Game.I != null && Game.I.creaturesHandler != null)
        {
            Game.I.creaturesHandler.OnCreatureDied(this);
        }
    }

    protected virtual void OnDeath()
    {
    }

    public void MarkForKillingAtNight(bool choice)
    {
        saveData.markedForKillingAtNight = choice;
    }

    /// <summary>
    /// Removes the creature from the village and destroys it.
    /// </summary>
    public void FinalDestroy()
    {
        InterruptCourse();
        if (!saveData.dead)
        {
            saveData.dead = true;
            saveData.deathType = DeathType.Disappear;
            if (homeBuilding != null)
            {
                homeBuilding.RemoveFromHome(this);
            }
            if (homeTerrain != null)
            {
                homeTerrain.RemoveSpawnedCreature(this);
            }
        }
        if (Game.I != null && Game.I.creaturesHandler != null)
        {
            Game.I.creaturesHandler.RemoveCreature(this);
        }
        if (this != null)
        {
            Destroy(gameObject);
        }
    }

    #endregion

    #region Look and animation

    public bool FacingRight { get; private set; } = true;

    public void SetAnimation(AnimChoice anim, bool loop = true)
    {
    }

    public void SetAnimationAmong(AnimChoice[] anims)
    {
        if (anims == null || anims.Length == 0)
        {
            return;
        }
        SetAnimation(anims.ChooseOne());
    }

    public void ChangeAnimSpeed(float speed)
    {
    }

    public void LookTowards(Vector3 worldPos)
    {
        float dx = worldPos.x - tr.position.x;
        if (Mathf.Abs(dx) > 0.0001f)
        {
            FacingRight = dx > 0;
        }
    }

    public void LookLeft()
    {
        FacingRight = false;
    }

    public void LookRight()
    {
        FacingRight = true;
    }

    public void StartSpeaking(SpeakBalloonType[] balloons)
    {
    }

    public void StopSpeaking()
    {
    }

    /// <summary>
    /// Sometimes (the configured chance) says something short.
    /// </summary>
    public void TestSpeakShortRandom()
    {
        if (CRandom.I.RollCosmetic(GConfig.I.workingPipSpeakChance))
        {
            StartSpeaking(new[] { SpeakBalloonType.babble, SpeakBalloonType.happy, SpeakBalloonType.yes });
        }
    }

    /// <summary>
    /// The creature's voice.
    /// </summary>
    public void TriggerVoiceSFX()
    {
    }

    public void ShowIcon(string icon)
    {
        if (!string.IsNullOrEmpty(icon))
        {
            shownIcons.Add(icon);
        }
    }

    public void HideIcon(string icon)
    {
        if (!string.IsNullOrEmpty(icon))
        {
            shownIcons.Remove(icon);
        }
    }

    public void ShowHoverInfo()
    {
    }

    #endregion

    #region Place

    public Building InsideBuilding { get; private set; }

    public bool IsInside
    {
        get { return InsideBuilding != null; }
    }

    public virtual void EnterBuilding(Building building)
    {
        if (stayOutside || building == null)
        {
            return;
        }
        InsideBuilding = building;
    }

    public virtual void ExitBuilding()
    {
        if (placedInsideBuilding.isSet && placedInsideBuilding.reference != null)
        {
            return;
        }
        InsideBuilding = null;
    }

    public void TeleportPos(Vector3 worldPos)
    {
        SetPos(worldPos);
    }

    public bool CanPassOnUnwalkableTerrain { get; private set; }

    public void SetCanPassOnUnwalkableTerrain()
    {
        CanPassOnUnwalkableTerrain = true;
    }

    /// <summary>
    /// It may move on its own: a machine does not (it is driven or sent), and neither do the dead,
    /// a creature being dragged or one placed inside a building.
    /// </summary>
    public bool CanWalk
    {
        get { return !IsMovementHeld && !IsMachine; }
    }

    public bool CannotWalk()
    {
        return !CanWalk;
    }

    /// <summary>
    /// It cannot be moved at all: dead, dragged by another, or placed inside a building.
    /// </summary>
    public bool IsMovementHeld
    {
        get { return !IsAlive || draggedBy != null || (placedInsideBuilding.isSet && placedInsideBuilding.reference != null); }
    }

    /// <summary>
    /// World units per second for a speed (GConfig's creature speeds are in pixels per second),
    /// times the definition's speed.
    /// </summary>
    public float GetWorldSpeed(PipSpeedChoice speedChoice)
    {
        int pixels;
        switch (speedChoice)
        {
            case PipSpeedChoice.Run:
                pixels = GConfig.I.creatureRunningSpeed;
                break;
            case PipSpeedChoice.ATTACK:
                pixels = GConfig.I.creatureFastRunningSpeed;
                break;
            case PipSpeedChoice.Flash:
                pixels = GConfig.I.creatureFlashRunningSpeed;
                break;
            case PipSpeedChoice.Instant:
                pixels = GConfig.I.creatureInstantRunningSpeed;
                break;
            default:
                pixels = GConfig.I.creatureWalkingSpeed;
                break;
        }
        float factor = definition != null && definition.speed > 0 ? definition.speed : 1f;
        return ViewGrid.PixelToWorld(pixels) * factor;
    }

    /// <summary>
    /// A step starting: its animation and speed become the creature's.
    /// </summary>
    public void ApplyMovementSettings(MovementBehaviour movement)
    {
        if (movement.animChoice != AnimChoice.NONE)
        {
            SetAnimation(movement.animChoice);
        }
        if (movement.canInterruptTalk == false)
        {
            StopSpeaking();
        }
    }

    public bool IsReachingTarget { get; private set; }

    public void SetReachingTarget(bool choice)
    {
        IsReachingTarget = choice;
    }

    #endregion

    #region Carrying

    private readonly List<ResourceType> transportedResources = new List<ResourceType>();

    public void AddTransportedResource(ResourceType resType)
    {
        if (resType != null)
        {
            transportedResources.Add(resType);
        }
    }

    public void ClearTransportedResources()
    {
        transportedResources.Clear();
    }

    #endregion

    #region Dragging, riding, driving

    private Creature dragging;
    private Creature draggedBy;
    private Creature ridingOn;
    private Creature drivenBy;

    public void StartDragging(Creature dragged)
    {
        if (dragged == null)
        {
            return;
        }
        dragging = dragged;
        dragged.draggedBy = this;
        dragged.InterruptCourse();
    }

    public void StopDragging(Creature dragged)
    {
        if (dragged != null && dragged.draggedBy == this)
        {
            dragged.draggedBy = null;
        }
        if (dragging == dragged)
        {
            dragging = null;
        }
    }

    /// <summary>
    /// The creature drives a machine: the machine follows it.
    /// </summary>
    public void SetDriving(Creature machine)
    {
        if (machine == null)
        {
            return;
        }
        machine.drivenBy = this;
    }

    public void SetRidingOn(Creature mount, int slot, RidingType ridingType)
    {
        ridingOn = mount;
    }

    public override void SetPos(Vector3 p, bool moving = false)
    {
        base.SetPos(p, moving);
        if (dragging != null && dragging != this)
        {
            dragging.SetPos(p + Vector3.left * ViewGrid.PixelToWorld(6), moving);
        }
        if (ridingOn != null && ridingOn != this && ridingOn.drivenBy == this)
        {
            ridingOn.SetPos(p, moving);
        }
    }

    #endregion

    #region Courses

    private readonly List<MovementBehaviour> course = new List<MovementBehaviour>();
    private Coroutine courseRoutine;
    private MovementBehaviour currentMovement;
    private bool playingFreeCourse;
    private bool movementsPaused;
    private bool eventControlled;
    private Transform movementsRoot;

    /// <summary>
    /// A course other than the free one is being played (or waits to be).
    /// </summary>
    public bool IsInMiddleOfCourse
    {
        get { return courseRoutine != null && !playingFreeCourse; }
    }

    public bool IsEventControlled
    {
        get { return eventControlled; }
    }

    public bool AreMovementsBlocked()
    {
        return movementsPaused || eventControlled || !IsAlive;
    }

    private Transform MovementsRoot
    {
        get
        {
            if (movementsRoot == null)
            {
                GameObject go = new GameObject("Movements");
                go.transform.SetParent(tr, false);
                movementsRoot = go.transform;
            }
            return movementsRoot;
        }
    }

    /// <summary>
    /// A new step of type T for the course (on its own child object), lasting at most
    /// maxDuration seconds (0: until it ends).
    /// </summary>
    public T AddNewMovementToCourse<T>(List<MovementBehaviour> targetCourse, float maxDuration) where T : MovementBehaviour
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.SetParent(MovementsRoot, false);
        T movement = go.AddComponent<T>();
        movement.LoadDefaults();
        movement.Bind(this, maxDuration);
        if (targetCourse != null)
        {
            targetCourse.Add(movement);
        }
        return movement;
    }

    /// <summary>
    /// A copy of a blueprint step (with its object, so whatever sits beside it comes along) at the
    /// end of the creature's own course.
    /// </summary>
    public MovementBehaviour AddNewMovementFromBlueprintToExistingCourse(MovementBehaviour blueprint, float maxDuration)
    {
        if (blueprint == null)
        {
            return null;
        }
        GameObject copy = Instantiate(blueprint.gameObject, MovementsRoot);
        MovementBehaviour movement = copy.GetComponent(blueprint.GetType()) as MovementBehaviour;
        if (movement == null)
        {
            Destroy(copy);
            return null;
        }
        copy.SetActive(true);
        movement.Bind(this, maxDuration);
        if (playingFreeCourse)
        {
            StopCourseRoutine();
        }
        course.Add(movement);
        return movement;
    }

    /// <summary>
    /// Plays the given course in place of whatever the creature was doing.
    /// </summary>
    public void PerformCourse(List<MovementBehaviour> newCourse)
    {
        InterruptCourse();
        if (newCourse != null)
        {
            course.AddRange(newCourse.Where(m => m != null));
        }
        StartCourse(false);
    }

    /// <summary>
    /// Plays the creature's own course if it has steps waiting, else its free course.
    /// </summary>
    public void StartFreeCourse()
    {
        if (courseRoutine != null && !playingFreeCourse)
        {
            return;
        }
        if (courseRoutine != null)
        {
            StopCourseRoutine();
        }
        if (course.Count > 0)
        {
            StartCourse(false);
        }
        else
        {
            PerformNewFreeCourse();
        }
    }

    /// <summary>
    /// Drops what the creature was doing and lets it go about on its own (wandering by kind).
    /// </summary>
    public void PerformNewFreeCourse(bool freeWanderingOnPopup = true)
    {
        InterruptCourse();
        if (!IsAlive || !isActiveAndEnabled)
        {
            return;
        }
        MovementBehaviour free = CreateFreeMovement();
        if (free != null)
        {
            course.Add(free);
            StartCourse(true);
        }
    }

    /// <summary>
    /// Stops everything the creature is doing (course and free course) and leaves it idle.
    /// </summary>
    public void ClearFreeCourseState()
    {
        InterruptCourse();
        SetAnimation(AnimChoice.Idle);
    }

    /// <summary>
    /// Ends the current step; the course goes on with the next one.
    /// </summary>
    public void InterruptCurrentMove()
    {
        if (currentMovement != null)
        {
            currentMovement.Interrupt();
        }
    }

    /// <summary>
    /// Stops the course and throws its steps away.
    /// </summary>
    public void InterruptCourse()
    {
        StopCourseRoutine();
        for (int i = 0; i < course.Count; i++)
        {
            DestroyMovement(course[i]);
        }
        course.Clear();
        IsReachingTarget = false;
    }

    private void StopCourseRoutine()
    {
        if (courseRoutine != null)
        {
            StopCoroutine(courseRoutine);
            courseRoutine = null;
        }
        if (currentMovement != null)
        {
            MovementBehaviour m = currentMovement;
            currentMovement = null;
            m.Interrupt();
            course.Remove(m);
            DestroyMovement(m);
        }
        playingFreeCourse = false;
    }

    private void DestroyMovement(MovementBehaviour m)
    {
        if (m != null && m.gameObject != null)
        {
            Destroy(m.gameObject);
        }
    }

    private void StartCourse(bool free)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        playingFreeCourse = free;
        courseRoutine = StartCoroutine(RunCourseCO(free));
    }

    private IEnumerator RunCourseCO(bool free)
    {
        while (course.Count > 0)
        {
            MovementBehaviour m = course[0];
            if (m == null)
            {
                course.RemoveAt(0);
                continue;
            }
            currentMovement = m;
            if (DEBUG_MOVEMENT)
            {
                Debug.Log(name + " plays " + m.GetType().Name);
            }
            yield return m.PlayCO();
            currentMovement = null;
            course.Remove(m);
            DestroyMovement(m);
        }
        if (free)
        {
            // The next free step is drawn on the next frame.
            yield return null;
        }
        courseRoutine = null;
        playingFreeCourse = false;
        IsReachingTarget = false;
        // After a course (or a free step) the creature goes about on its own, unless an event or
        // a pause holds it.
        if (IsAlive && !movementsPaused && !eventControlled)
        {
            PerformNewFreeCourse();
        }
        else if (!free)
        {
            SetAnimation(AnimChoice.Idle);
        }
    }

    /// <summary>
    /// The free course of the creature: among its blueprint movements (child "FreeMovements", when
    /// its prefab has them) one that suits, weighted; else the kind's own wandering.
    /// </summary>
    protected virtual MovementBehaviour CreateFreeMovement()
    {
        Transform blueprintsRoot = tr.Find("FreeMovements");
        if (blueprintsRoot != null)
        {
            List<MovementBehaviour> candidates = new List<MovementBehaviour>();
            List<float> weights = new List<float>();
            foreach (var bp in blueprintsRoot.GetComponentsInChildren<MovementBehaviour>(true))
            {
                if (bp.IsSelectableFor(this))
                {
                    candidates.Add(bp);
                    weights.Add(bp.MeasureWeightMultiplier(this));
                }
            }
            if (candidates.Count > 0)
            {
                MovementBehaviour chosen = candidates.WeightedSelect(weights);
                GameObject copy = Instantiate(chosen.gameObject, MovementsRoot);
                MovementBehaviour movement = copy.GetComponent(chosen.GetType()) as MovementBehaviour;
                movement.Bind(this, chosen.maxDuration);
                movement.PrepareFor(this);
                return movement;
            }
        }
        if (definition != null && (definition.isAnimal || definition.isMachine))
        {
            return AddNewMovementToCourse<WanderInsideTile>(null, 0);
        }
        return AddNewMovementToCourse<WanderMovement>(null, 0);
    }

    /// <summary>
    /// Freezes the creature where it is (events freeze the village while they play).
    /// </summary>
    public void PauseAllLogic()
    {
        InterruptCourse();
        movementsPaused = true;
        SetAnimation(AnimChoice.Idle);
    }

    /// <summary>
    /// Lets a frozen creature go about again.
    /// </summary>
    public void UnpauseAllLogic()
    {
        bool wasPaused = movementsPaused;
        movementsPaused = false;
        if (!IsAlive || eventControlled)
        {
            return;
        }
        if (wasPaused || courseRoutine == null)
        {
            StartFreeCourse();
        }
    }

    /// <summary>
    /// Lifts the freeze without starting anything: the caller gives the next orders.
    /// </summary>
    public void ClearPauseLogic()
    {
        movementsPaused = false;
    }

    public void SetEventControlled(bool choice)
    {
        eventControlled = choice;
    }

    #endregion

    #region Orders

    /// <summary>
    /// Walks to a point; keepFollow lets the creature go about on its own once there, otherwise it
    /// stays there.
    /// </summary>
    public void Do_TravelToPoint(Vector3 worldPos, bool ignoreWalkability = false, float waitAtEndTime = 0, float tolerance = 0, bool keepFollow = true)
    {
        List<MovementBehaviour> newCourse = new List<MovementBehaviour>();
        TravelToPointMovement travel = AddNewMovementToCourse<TravelToPointMovement>(newCourse, 0);
        travel.worldPos = worldPos;
        travel.ignoreWalkability = ignoreWalkability;
        travel.waitAtEndTime = waitAtEndTime;
        travel.tolerance = tolerance;
        if (!keepFollow)
        {
            AddNewMovementToCourse<PauseMovement>(newCourse, 0);
        }
        PerformCourse(newCourse);
    }

    public void Do_TravelInFrontOfBuilding(Building building, int slotIndex)
    {
        if (building == null)
        {
            return;
        }
        List<MovementBehaviour> newCourse = new List<MovementBehaviour>();
        TravelToPointMovement travel = AddNewMovementToCourse<TravelToPointMovement>(newCourse, 0);
        travel.worldPos = building.GetWaitFrontPosition(Mathf.Abs(slotIndex));
        travel.ignoreWalkability = true;
        PerformCourse(newCourse);
    }

    public void Do_TravelTowardsTransform(Transform target, PipSpeedChoice speed)
    {
        List<MovementBehaviour> newCourse = new List<MovementBehaviour>();
        TravelTowardsTransformMovement travel = AddNewMovementToCourse<TravelTowardsTransformMovement>(newCourse, 0);
        travel.targetTransform = target;
        travel.tolerance = ViewGrid.PixelToWorld(10);
        if (speed != PipSpeedChoice.NONE)
        {
            travel.speedChoice = speed;
        }
        PerformCourse(newCourse);
    }

    public void Do_TravelAroundPoint(Vector3 worldPoint)
    {
        List<MovementBehaviour> newCourse = new List<MovementBehaviour>();
        TravelAroundPointMovement travel = AddNewMovementToCourse<TravelAroundPointMovement>(newCourse, 0);
        travel.worldPoint = worldPoint;
        travel.waypointSlotPosition = WaypointSlotPosition.Circle;
        travel.slotIndex = CRandom.I.IntCosmetic(12);
        PerformCourse(newCourse);
    }

    public void Do_GoInsideBuilding(Building building)
    {
        if (building == null)
        {
            return;
        }
        List<MovementBehaviour> newCourse = new List<MovementBehaviour>();
        TravelToPointMovement travel = AddNewMovementToCourse<TravelToPointMovement>(newCourse, 0);
        travel.worldPos = building.GetWaitFrontPosition(0);
        travel.ignoreWalkability = true;
        AddNewMovementToCourse<CustomActionMovement>(newCourse, 0).customAction = () => EnterBuilding(building);
        PerformCourse(newCourse);
    }

    /// <summary>
    /// Leaves the building to a spot in front of it (index spreads creatures leaving together).
    /// </summary>
    public void Do_GoOutside(Building building, int index)
    {
        ExitBuilding();
        if (building == null)
        {
            return;
        }
        Do_TravelToPoint(building.GetWaitFrontPosition(index), true);
    }

    public void Do_Idle()
    {
        List<MovementBehaviour> newCourse = new List<MovementBehaviour>();
        AddNewMovementToCourse<IdleMovement>(newCourse, 0);
        PerformCourse(newCourse);
    }

    public void Do_TravelBackHome()
    {
        if (homeBuilding != null)
        {
            Do_GoInsideBuilding(homeBuilding);
        }
        else if (homeTerrain != null)
        {
            Do_TravelToPoint(homeTerrain.transform.position, true);
        }
        else
        {
            // Without a home it goes on about its own business.
            PerformNewFreeCourse();
        }
    }

    public void Do_Wander()
    {
        List<MovementBehaviour> newCourse = new List<MovementBehaviour>();
        AddNewMovementToCourse<WanderMovement>(newCourse, 0);
        PerformCourse(newCourse);
    }

    public void Do_Wander_NoPause()
    {
        List<MovementBehaviour> newCourse = new List<MovementBehaviour>();
        AddNewMovementToCourse<WanderMovement>(newCourse, 0).canPause = false;
        PerformCourse(newCourse);
    }

    /// <summary>
    /// Runs about, scared.
    /// </summary>
    public void Do_WanderScared()
    {
        List<MovementBehaviour> newCourse = new List<MovementBehaviour>();
        WanderMovement wander = AddNewMovementToCourse<WanderMovement>(newCourse, 0);
        wander.canPause = false;
        wander.speedChoice = PipSpeedChoice.Run;
        wander.animChoice = AnimChoice.Scared;
        PerformCourse(newCourse);
        SetAnimation(AnimChoice.Scared);
    }

    public void Do_WanderAroundHome()
    {
        List<MovementBehaviour> newCourse = new List<MovementBehaviour>();
        AddNewMovementToCourse<WanderAroundHomeMovement>(newCourse, 0);
        PerformCourse(newCourse);
    }

    public void Do_Dance()
    {
        List<MovementBehaviour> newCourse = new List<MovementBehaviour>();
        IdleMovement dance = AddNewMovementToCourse<IdleMovement>(newCourse, 0);
        dance.animChoice = AnimChoice.Dance;
        PerformCourse(newCourse);
        SetAnimation(AnimChoice.Dance);
    }

    #endregion

    #region Animations of events

    /// <summary>
    /// A jump: up by verticalHeight pixels and back, moving by the spans (pixels); with
    /// useHorizHoverSpan the horizontal span goes the way the creature faces.
    /// </summary>
    public IEnumerator PerformJumpAnimationCO(int verticalHeight, int horizontalSpan, int verticalSpan, float duration, int nSpins, bool useHorizHoverSpan)
    {
        Vector3 start = tr.position;
        float dx = ViewGrid.PixelToWorld(horizontalSpan) * (useHorizHoverSpan && !FacingRight ? -1 : 1);
        Vector3 end = start + new Vector3(dx, ViewGrid.PixelToWorld(verticalSpan));
        float height = ViewGrid.PixelToWorld(verticalHeight);
        duration = Mathf.Max(duration, 0.01f);
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / duration;
            float k = Mathf.Clamp01(t);
            Vector3 p = Vector3.Lerp(start, end, k) + Vector3.up * (Mathf.Sin(k * Mathf.PI) * height);
            SetPos(p, true);
            yield return null;
        }
        SetPos(end);
    }

    /// <summary>
    /// Flies up and away out of the village, then leaves it for good.
    /// </summary>
    public IEnumerator FlyAwayAnimationCO()
    {
        InterruptCourse();
        SetAnimation(AnimChoice.Walk);
        Vector3 start = tr.position;
        Vector3 end = start + new Vector3(FacingRight ? 2f : -2f, Grid.GRID_HEIGHT);
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / 2f;
            SetPos(Vector3.Lerp(start, end, Mathf.Clamp01(t)), true);
            yield return null;
        }
        Disappear(false);
    }

    /// <summary>
    /// Gets the creature ready to be shown in an animation: it stops and waits a moment.
    /// </summary>
    public IEnumerator PrepareForAnimationCO(bool checkAppearing, bool checkPainted, bool checkIgnoreScale, float waitTime)
    {
        PauseAllLogic();
        ExitBuilding();
        if (waitTime > 0)
        {
            yield return new WaitForSeconds(waitTime);
        }
    }

    #endregion

    #region Turns

    /// <summary>
    /// A new day for the creature: it ages and its tag links and dynamic traits grow older.
    /// </summary>
    public virtual void OnNewDay()
    {
        if (!IsAlive)
        {
            return;
        }
        saveData.age++;
        saveData.daysInVillage++;
        Transform blueprintsRoot = tr.Find("FreeMovements");
        if (blueprintsRoot != null)
        {
            foreach (var bp in blueprintsRoot.GetComponentsInChildren<MovementBehaviour>(true))
            {
                bp.ResetTurn();
            }
        }
        TagLink[] links = CurrentTagLinks;
        for (int i = 0; i < links.Length; i++)
        {
            links[i].turnsElapsed++;
        }
        List<ParameterizedTrait> expired = dynamicTraits.DecreaseDurations();
        for (int i = 0; i < expired.Count; i++)
        {
            tags.Remove(expired[i]);
        }
        if (expired.Count > 0)
        {
            MustRecomputeFood = true;
        }
    }

    #endregion
}
