/*
 * Builds the table of buildings once, when the static class is first used. Each Floor call turns a
 * Good/Bad room node type pair and an achievement id into one named floor entry whose prefab
 * getters are deferred. Build gathers one building's entries into a TreeDescriptor and derives the
 * rest of its fields from them: the ordered floor names, a name-to-floor map, an index sequence
 * over the floors and an apparel sequence. Trees holds the results, and the rest of the program
 * reaches buildings and floors only through it.
 */
using System.Collections.Generic;
using System.Linq;
using Tree.Nodes;
using Tree.Nodes.Tree5;

namespace Tree
{
    /// <summary>
    /// The buildings, indexed by JsonSave.CurrentTree: the first is played from Resources, the others
    /// come from the asset bundles "tree2".."tree5" (TreeController.tree2Bundle..tree5Bundle). Each has
    /// nine floors, a Good and a Bad room node apiece, listed top to bottom in the order of the floors'
    /// achievement ids (GPGSIds). FLOORS_SEQ keeps that order, so floors are repaired from the bottom
    /// up and their price (TaskView.GetPriceByFloor) grows on the way.
    /// </summary>
    public static class TreeDescriptors
    {
        /// <summary>
        /// New residents get apparel 0..7 in turn; Settings.FixFloor reads up to index 7.
        /// </summary>
        private const int ApparelsInSequence = 8;

        /// <summary>
        /// The position in this array is the building's index, so reordering the Build calls
        /// changes which building a saved index selects. Reordering the Floor calls inside one
        /// Build changes that building's floor order. The whole array is built in the static
        /// initializer, so a failure in any Build call makes every member of the class unusable.
        /// </summary>
        public static readonly TreeDescriptor[] Trees =
        {
            Build(
                Floor<EntranceGoodMechanicNode, EntranceBadMechanicNode>(GPGSIds.achievement_entrance),
                Floor<AttickGoodMechanicNode, AttickBadMechanicNode>(GPGSIds.achievement_attick),
                Floor<GreenhouseGoodMechanicNode, GreenhouseBadMechanicNode>(GPGSIds.achievement_greenhouse),
                Floor<GymGoodMechanicNode, GymBadMechanicNode>(GPGSIds.achievement_gym),
                Floor<BedroomGoodMechanicNode, BedroomBadMechanicNode>(GPGSIds.achievement_bedroom),
                Floor<KitchenGoodMechanicNode, KitchenBadMechanicNode>(GPGSIds.achievement_kitchen),
                Floor<GuestRoomGoodMechanicNode, GuestRoomBadMechanicNode>(GPGSIds.achievement_guest_room),
                Floor<BoilerRoomGoodMechanicNode, BoilerRoomBadMechanicNode>(GPGSIds.achievement_boiler_room),
                Floor<BasementGoodMechanicNode, BasementBadMechanicNode>(GPGSIds.achievement_basement)),
            Build(
                Floor<ArmoryGoodMechanicNode, ArmoryBadMechanicNode>(GPGSIds.achievement_armory),
                Floor<ArtistRoomGoodMechanicNode, ArtistRoomBadMechanicNode>(GPGSIds.achievement_artist_room),
                Floor<BakeryGoodMechanicNode, BakeryBadMechanicNode>(GPGSIds.achievement_bakery),
                Floor<CandyRoomGoodMechanicNode, CandyRoomBadMechanicNode>(GPGSIds.achievement_candy_room),
                Floor<ChildrenGoodMechanicNode, ChildrenBadMechanicNode>(GPGSIds.achievement_kids_room),
                Floor<CinemaGoodMechanicNode, CinemaBadMechanicNode>(GPGSIds.achievement_cinema),
                Floor<ITRoomGoodMechanicNode, ITRoomBadMechanicNode>(GPGSIds.achievement_it_room),
                Floor<TeaRoomGoodMechanicNode, TeaRoomBadMechanicNode>(GPGSIds.achievement_tea_room),
                Floor<WorkshopGoodMechanicNode, WorkshopBadMechanicNode>(GPGSIds.achievement_workshop)),
            Build(
                Floor<BarGoodMechanicNode, BarBadMechanicNode>(GPGSIds.achievement_bar),
                Floor<BathroomGoodMechanicNode, BathroomBadMechanicNode>(GPGSIds.achievement_bathroom),
                Floor<ClassroomGoodMechanicNode, ClassroomBadMechanicNode>(GPGSIds.achievement_classroom),
                Floor<FarmGoodMechanicNode, FarmBadMechanicNode>(GPGSIds.achievement_farm),
                Floor<LibraryGoodMechanicNode, LibraryBadMechanicNode>(GPGSIds.achievement_library),
                Floor<ObservatoryGoodMechanicNode, ObservatoryBadMechanicNode>(GPGSIds.achievement_observatory),
                Floor<PlayingRoomGoodMechanicNode, PlayingRoomBadMechanicNode>(GPGSIds.achievement_playingroom),
                Floor<StudyGoodMechanicNode, StudyBadMechanicNode>(GPGSIds.achievement_study),
                Floor<WineCellarGoodMechanicNode, WineCellarBadMechanicNode>(GPGSIds.achievement_winecellar)),
            Build(
                Floor<BankGoodMechanicNode, BankBadMechanicNode>(GPGSIds.achievement_bank),
                Floor<BarbershopGoodMechanicNode, BarbershopBadMechanicNode>(GPGSIds.achievement_barbershop),
                Floor<DinnerRoomGoodMechanicNode, DinnerRoomBadMechanicNode>(GPGSIds.achievement_dinnerroom),
                Floor<DressingRoomGoodMechanicNode, DressingRoomBadMechanicNode>(GPGSIds.achievement_dressingroom),
                Floor<FreezerGoodMechanicNode, FreezerBadMechanicNode>(GPGSIds.achievement_freezer),
                Floor<GarageGoodMechanicNode, GarageBadMechanicNode>(GPGSIds.achievement_garage),
                Floor<LaundryGoodMechanicNode, LaundryBadMechanicNode>(GPGSIds.achievement_laundry),
                Floor<PoolGoodMechanicNode, PoolBadMechanicNode>(GPGSIds.achievement_pool),
                Floor<TheaterGoodMechanicNode, TheaterBadMechanicNode>(GPGSIds.achievement_theater)),
            Build(
                Floor<BackKitchenGoodMechanicNode, BackKitchenBadMechanicNode>(GPGSIds.achievement_backkitchen),
                Floor<CircusGoodMechanicNode, CircusBadMechanicNode>(GPGSIds.achievement_circus),
                Floor<DiscoGoodMechanicNode, DiscoBadMechanicNode>(GPGSIds.achievement_disco),
                Floor<LegoRoomGoodMechanicNode, LegoRoomBadMechanicNode>(GPGSIds.achievement_legoroom),
                Floor<MageRoomGoodMechanicNode, MageRoomBadMechanicNode>(GPGSIds.achievement_mageroom),
                Floor<MarineRoomGoodMechanicNode, MarineRoomBadMechanicNode>(GPGSIds.achievement_marineroom),
                Floor<MuseumGoodMechanicNode, MuseumBadMechanicNode>(GPGSIds.achievement_museum),
                Floor<SaunaGoodMechanicNode, SaunaBadMechanicNode>(GPGSIds.achievement_sauna),
                Floor<TVRoomGoodMechanicNode, TVRoomBadMechanicNode>(GPGSIds.achievement_tvroom))
        };

        /// <summary>
        /// Everything is taken from the order of the arguments. FLOORS lists the keys in that
        /// order, and __FLOORS maps each key to its descriptor. FLOORS_SEQ depends only on the
        /// count, so nine floors give 0..8, which are positions in FLOORS and not in the map.
        /// ApparelSeq is the same 0..7 for every building, whatever its floor count. With no
        /// arguments, all three floor collections come out empty.
        /// </summary>
        private static TreeDescriptor Build(params KeyValuePair<string, FloorDescriptor>[] floors)
        {
            // ToDictionary throws on a repeated key, so two Floor calls in one building must not
            // yield the same name. Because this runs during static initialization, such a repeat
            // would stop the class from initializing at all. The same name in two different
            // buildings is allowed, since each building gets its own dictionary.
            return new TreeDescriptor
            {
                FLOORS = floors.Select(floor => floor.Key).ToArray(),
                __FLOORS = floors.ToDictionary(floor => floor.Key, floor => floor.Value),
                FLOORS_SEQ = Enumerable.Range(0, floors.Length).ToArray(),
                ApparelSeq = Enumerable.Range(0, ApparelsInSequence).ToArray()
            };
        }

        /// <summary>
        /// The floor key is the node's name without "GoodMechanicNode", e.g. "Kitchen", the key the
        /// save, the index's floorSizes and the quests use. The nodes load only when a room is built.
        /// </summary>
        private static KeyValuePair<string, FloorDescriptor> Floor<TGood, TBad>(string achievmentId)
            where TGood : AbstractTreeNode<TGood>
            where TBad : AbstractTreeNode<TBad>
        {
            // The key comes from the Good type alone. For example,
            // typeof(KitchenGoodMechanicNode).Name is "Kitchen" once the suffix is replaced. The
            // Bad type plays no part in it, so a mismatched pair is still filed under the Good
            // room's name. A Good type without the suffix keeps its whole name as the key. The
            // lambdas read Instance.Prefab on each call rather than here, so building the table
            // touches no node instance, and every call returns whatever that instance holds at the
            // time.
            return new KeyValuePair<string, FloorDescriptor>(
                typeof(TGood).Name.Replace("GoodMechanicNode", ""),
                new FloorDescriptor
                {
                    achievmentId = achievmentId,
                    getGoodInstance = () => AbstractTreeNode<TGood>.Instance.Prefab,
                    getBadInstance = () => AbstractTreeNode<TBad>.Instance.Prefab
                });
        }
    }
}
