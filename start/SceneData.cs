// The host's stand-in for what the scenes held (scenes are not written): the objects the code enumerates
// or reads from serialized fields rather than finding by path. Added to a scene's root as it loads.
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class SceneData
{
    /// <summary>The main menu's buttons, by scene id.</summary>
    static readonly string[] menuIds = { "Calendar", "GreatMan", "Trade", "Guild", "Announce", "Setting" };

    public static void Register()
    {
        SceneManager.sceneContent = Add;
    }

    static void Add(string scene, GameObject root)
    {
        if (System.Array.IndexOf(menuIds, scene) < 0)
        {
            // A scene without the main menu: SceneController looks for its optional Canvas/MainMenu,
            // which a placeholder would make; an inactive one stands for none, as it never wakes.
            root.transform.Find("Canvas/MainMenu").gameObject.SetActive(false);
        }
        else
        {
            Transform menu = root.transform.Find("Canvas/MainMenu");
            foreach (string id in menuIds)
            {
                GameObject button = new GameObject("MenuButton" + id);
                button.transform.SetParent(menu, false);
                button.AddComponent<Image>().sprite = UIAssetsManager.getSprite("menu" + id + "off");
                button.AddComponent<Button>();
                Set(button.AddComponent<MainMenuButton>(), "_id", id);
            }
        }
        if (scene == "Setting")
        {
            foreach (string push in new[] { "PushAnnounce", "PushOnApply", "PushOnApproved" })
            {
                Transform pair = root.transform.Find("Canvas/Content/" + push);
                ToggleGroup group = pair.GetComponent<ToggleGroup>();
                pair.Find("OffButton").GetComponent<Toggle>().group = group;
                pair.Find("OnButton").GetComponent<Toggle>().group = group;
            }
        }
        if (scene == "Trade")
        {
            Transform switches = root.transform.Find("Canvas/SwitchModeButtons");
            ToggleGroup group = switches.GetComponent<ToggleGroup>();
            foreach (string name in new[] { "TradeListToggle", "MyTradeListToggle", "InApplyListToggle" })
                switches.Find(name).GetComponent<Toggle>().group = group;
            switches.Find("TradeListToggle").GetComponent<Toggle>().isOn = true;
            Transform applyNumbers = root.transform.Find("Canvas/ListViews/MyTrageListsView/OfferListPanel/ApplyNumBtns");
            for (int i = 0; i < 5; i++)
            {
                GameObject button = new GameObject("ApplyNumBtn");
                button.transform.SetParent(applyNumbers, false);
                button.AddComponent<Image>();
                button.AddComponent<Button>();
                GameObject text = new GameObject("Text");
                text.transform.SetParent(button.transform, false);
                text.AddComponent<Text>();
            }
        }
        if (scene == "Calendar")
        {
            Transform mainView = root.transform.Find("Canvas/MainView");
            Transform dates = mainView.Find("CalendarManager/Dates");
            dates.gameObject.AddComponent<GridLayoutGroup>();
            for (int i = 0; i < 42; i++)
            {
                GameObject cell = new GameObject("DateCell");
                cell.transform.SetParent(dates, false);
                cell.AddComponent<Image>();
                GameObject text = new GameObject("DateText");
                text.transform.SetParent(cell.transform, false);
                text.AddComponent<Text>();
                cell.AddComponent<Calendar.DateCell>();
            }
            GameObject stampStart = new GameObject("StampStartPosition");
            stampStart.transform.SetParent(mainView, false);
            Set(mainView.Find("CalendarManager").GetComponent<Calendar.CalenderManager>(), "_stampStartPositionGideObj", stampStart);
        }
    }

    /// <summary>Sets a serialized field, as the scene's data set it.</summary>
    static void Set(object component, string field, object value)
    {
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);
    }
}
