/*
 * Keeps an in-memory log of overmap events and refreshes the feed window after each addition. Init
 * creates the list once, and ResetInit only clears the flag, so the next Init replaces the list
 * with a new empty one. The AddEvent methods need Init to have run first, since singleList starts
 * null. Each entry is a Single subclass whose constructor stamps the matching Type value, so
 * readers can switch on type and cast.
 */
using System.Collections.Generic;

public static class OvermapFeed {
    private static bool isInit = false;
    public enum Type {
        CastleTaken,
        NodeDestroyed,
        NodeRepaired,
        UnitDied,
    }

    /// <summary>
    /// Events are appended in the order they occur, so the oldest is at index 0.
    /// </summary>
    public static List<Single> singleList;

    
    public static void ResetInit() {
        isInit = false;
    }

    public static void Init() {
        if (isInit) return;
        isInit = true;
        singleList = new List<Single>();
        
    }

    public static void AddEvent_CastleTaken(OvermapNode overmapNode) {
        singleList.Add(new Single_CastleTaken(overmapNode));
        Window_OvermapFeed.Refresh_Static();
    }

    public static void AddEvent_NodeDestroyed(OvermapNode overmapNode) {
        singleList.Add(new Single_NodeDestroyed(overmapNode));
        Window_OvermapFeed.Refresh_Static();
    }
    /// <summary>
    /// Deaths of roamers and node army holders are dropped with no entry and no window refresh.
    /// </summary>
    public static void AddEvent_UnitDied(IOvermapBattleable overmapBattleable, List<IOvermapBattleable> attackers) {
        if (overmapBattleable is Overmap_Roamer) return;
        if (overmapBattleable is Overmap_NodeArmyHolder) return;

        singleList.Add(new Single_UnitDied(overmapBattleable, attackers));
        Window_OvermapFeed.Refresh_Static();
    }
    public static void AddEvent_NodeRepaired(OvermapNode overmapNode) {
        singleList.Add(new Single_NodeRepaired(overmapNode));
        Window_OvermapFeed.Refresh_Static();
    }


    public class Single {
        public OvermapFeed.Type type;
    }

    public class Single_CastleTaken : Single {
        public OvermapNode overmapNode;

        public Single_CastleTaken(OvermapNode overmapNode) {
            this.overmapNode = overmapNode;
            this.type = Type.CastleTaken;
        }
    }

    public class Single_NodeDestroyed : Single {
        public OvermapNode overmapNode;

        public Single_NodeDestroyed(OvermapNode overmapNode) {
            this.overmapNode = overmapNode;
            this.type = Type.NodeDestroyed;
        }
    }
    public class Single_NodeRepaired : Single {
        public OvermapNode overmapNode;

        public Single_NodeRepaired(OvermapNode overmapNode) {
            this.overmapNode = overmapNode;
            this.type = Type.NodeRepaired;
        }
    }

    public class Single_UnitDied : Single {
        public IOvermapBattleable overmapBattleable;
        public List<IOvermapBattleable> attackers;

        public Single_UnitDied(IOvermapBattleable overmapBattleable, List<IOvermapBattleable> attackers) {
            this.type = Type.UnitDied;
            this.overmapBattleable = overmapBattleable;
            // Copies the attackers list so later changes to the caller's list do not alter this
            // entry. The battleable objects themselves are shared, and a null list throws here.
            this.attackers = new List<IOvermapBattleable>(attackers);
        }
    }
}
