/*
 * Developer screen that fills a button list at Start with debug actions: call
 * Settings.FixThisTree, load a save, unload the DLC asset bundles and clear Unity's cache,
 * overwrite or delete save.json, schedule a test notification, and open a landscape test scene.
 * The back button loads the settings scene; its handler is attached on enable and detached on
 * disable.
 */
using Fx;
using UnityEngine;

public class DevView : MonoBehaviour
{
    [SerializeField]
    tk2dUIItem backButton;
    [SerializeField]
    Tree.Dev.DevButtons _devButtons;
    void Start()
    {
        // Clear runs before any AddOne, so the list starts empty each time Start runs.
        _devButtons.Clear();
        
        Tree.Dev.DevButton fixThisTree = _devButtons.AddOne();
        fixThisTree.UIItem.OnClick += () => Settings.FixThisTree();
        fixThisTree.TextMesh.text = "Fix this tree";
        
        Tree.Dev.DevButton loadMyMove = _devButtons.AddOne();
        loadMyMove.UIItem.OnClick += () => Platform.AndroidPlatform.LoadMySave_DEV();
        loadMyMove.TextMesh.text = "Load tree1";
        
        Tree.Dev.DevButton clearCache = _devButtons.AddOne();
        clearCache.UIItem.OnClick += () =>
        {
            // The three bundles come from static fields on TreeView and TreeController; any may be
            // null, hence the check below.
            AssetBundle _questsDLC1Bundle = Tree.TreeView.questsDLC1Bundle;
            AssetBundle _questsDLC2Bundle = TreeController.tree2Bundle;
            AssetBundle _questsDLC3Bundle = TreeController.tree3Bundle;

            AssetBundle[] bundles = new AssetBundle[]
            {
                _questsDLC1Bundle,
                _questsDLC2Bundle,
                _questsDLC3Bundle
            };
                    
            foreach (AssetBundle bundle in bundles)
            {
                // Unload(true) also destroys assets already loaded from the bundle.
                if (bundle != null)
                    bundle.Unload(true);
            }
            // Bundles are unloaded first because Unity's Caching.ClearCache cannot clear a cache
            // that is still in use.
            Caching.ClearCache();
        };
        clearCache.TextMesh.text = "Clear cache";
        
        
        Tree.Dev.DevButton breakSave = _devButtons.AddOne();
        // This button wires OnClick and the label by hand; the ones below use DevButton.Init with
        // a label and handler.
        breakSave.UIItem.OnClick += BreakSave;
        breakSave.TextMesh.text = "BreakSave";
        
        Tree.Dev.DevButton deleteSave = _devButtons.AddOne();
        deleteSave.Init("DeleteSave", DeleteSave);
            
        Tree.Dev.DevButton scheduleNotification = _devButtons.AddOne();
        scheduleNotification.Init("ScheduleNotification in 10s", ScheduleNotification);
        
        Tree.Dev.DevButton landscapeView = _devButtons.AddOne();
        landscapeView.Init("Open Landscape", OpenLandscape);
    }

    void OpenLandscape()
    {
        Fader.Instance.LoadScene("LandscapeTest");
    }

    void ScheduleNotification()
    {
        // Fires after ten seconds with a fixed title, message, accent color and the Crown icon.
        Platform.Platf.Inst.SendWithAppIcon(System.TimeSpan.FromSeconds(10), 
            "Test Title",
            "Test Message. Some text.",
            new Color(1, 0.22f, 0.07f),
            Assets.SimpleAndroidNotifications.NotificationIcon.Crown);
    }
    
    void BreakSave()
    {
        var path = Assets.MeldeFen.Common.Utils.NewFileUtils.persistentDataPath + "/" + "save.json";
        // Passes the literal "broken_save" to SafeWrite, typed as JsonSave, at the same save.json
        // path DeleteSave removes.
        Assets.MeldeFen.Common.Utils.FileUtils_Blackies.SafeWrite<Assets.Scripts.Domain.JsonSave>(path, "broken_save");
    }
    
    void DeleteSave()
    {
        var path = Assets.MeldeFen.Common.Utils.NewFileUtils.persistentDataPath + "/" + "save.json";
        if (System.IO.File.Exists(path))
        {
            System.IO.File.Delete(path);
        }
    }

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps a single Back handler across
        // repeated enables.
        backButton.OnClick += Back;
    }
    
    void OnDisable()
    {
        backButton.OnClick -= Back;
    }

    static void Back() => Fader.Instance.LoadScene("SettingsScene");
}
