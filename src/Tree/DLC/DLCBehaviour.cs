/*
 * Lists the known DLC bundles with their cache status and starts downloading a requested one.
 * Start fills a DLCItems list from KnownDLCs, then, if the static DlcToDownload was set
 * beforehand, builds the download list and passes it to the web request runner. Cache state comes
 * from Unity's Caching using the bundle name and current hash. IsDLCAvailable decides from save
 * progress whether a given DLC name is unlocked.
 */
using System.Collections.Generic;
using System.Linq;
using MeldeFen.TK2DEasyBinding.MonoView;
using Items.Common;
using State;
using Tree.Code;
using UnityEngine;

namespace Tree.DLC
{
    public class DLCBehaviour : MonoBehaviour
    {
        public const string TreeQuestsDLC = "treequests";
        public const string HopOverDLC = "hopover";
        public const string Tree2DLC = "tree2";
        public const string Tree3DLC = "tree3";
        public const string Tree4DLC = "tree4";
        public const string Tree5DLC = "tree5";
        /// <summary>
        /// The order matters: a requested known DLC pulls in every earlier uncached entry of this
        /// array.
        /// </summary>
        public static string[] KnownDLCs = {TreeQuestsDLC, Tree2DLC, Tree3DLC};


        public DLCItems Items;
        public WebRequestBehaviour webRequestBehaviour;
        public static string DlcToDownload;


        void Start()
        {
            // Only the list object is hidden; it is still filled below.
            if (WebRequestBehaviour.FROM_TREE)
                Items.gameObject.SetActive(false);

            foreach (string dir in KnownDLCs)
            {
                DLCItem item = Items.AddOne();
                item.Name.text = dir;
                item.Status.text = IsVersionCached(dir) ? "Cached" : "Not cached";
            }


            if (DlcToDownload != null)
            {
                List<string> list = new List<string>();
                if (KnownDLCs.Contains(DlcToDownload))
                {
                    // Walks KnownDLCs up to and including the target, collecting only uncached
                    // names. Example: target "tree3", "treequests" cached, "tree2" and "tree3"
                    // not, gives ["tree2", "tree3"]. If all are cached the list is empty.
                    foreach (string known in KnownDLCs)
                    {
                        if (!IsVersionCached(known))
                            list.Add(known);
                        if (known.Equals(DlcToDownload))
                            break;
                    }
                }
                else
                {
                    // A name outside KnownDLCs is queued alone, whether or not it is cached.
                    list.Add(DlcToDownload);
                }

                webRequestBehaviour.Run(list);
            }
        }

        /// <summary>
        /// Cached means Unity holds this bundle name at the current hash, so an older cached hash
        /// counts as not cached.
        /// </summary>
        public static bool IsVersionCached(string dlcName) =>
            UnityEngine.Caching.IsVersionCached(WebRequestBehaviour.GetAssetBundleName(dlcName),
                WebRequestBehaviour.GetCurrentAssetBundleHash(dlcName));

        /// <summary>
        /// Tree N needs CurrentTree above N − 2, so "tree2" needs more than 0 and "tree5" more than
        /// 3; unknown names give false.
        /// </summary>
        public static bool IsDLCAvailable(string dlcName)
        {
            switch (dlcName)
            {
                case TreeQuestsDLC:
                    return AbstractLazySingleton<StateHolder>.Instance.Save.GetCurrentTreeState().GetOpenFloorKeys()
                            .Contains("GuestRoom");
                case HopOverDLC:
                    return AbstractLazySingleton<StateHolder>.Instance.Save.completed.Count > 0;
                case Tree2DLC:
                    return AbstractLazySingleton<StateHolder>.Instance.Save.CurrentTree > 0;
                case Tree3DLC:
                    return AbstractLazySingleton<StateHolder>.Instance.Save.CurrentTree > 1;
                case Tree4DLC:
                    return AbstractLazySingleton<StateHolder>.Instance.Save.CurrentTree > 2;
                case Tree5DLC:
                    return AbstractLazySingleton<StateHolder>.Instance.Save.CurrentTree > 3;
                default:
                    return false;
            }
        }
    }
}
