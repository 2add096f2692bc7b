/*
 * Runs the UI's pages and popups. Pages (UIPage) and popups (UIPopup) are found among this
 * object's children, inactive ones included, by their GameObject name. One page is active at a
 * time; popups form a stack whose top is FrontPopup. disableInputs makes buttons ignore input.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIManager : Manager<UIManager>
{
    public static UIManager Instance { get { return Get(); } }

    /// <summary>
    /// While true, UIButtons ignore presses and releases.
    /// </summary>
    public bool disableInputs;

    private UIPage activePage;
    private List<UIPopup> popups = new List<UIPopup>();

    /// <summary>The current page, or null before any.</summary>
    public UIPage ActivePage { get { return activePage; } }

    /// <summary>The current page's name, or "" before any.</summary>
    public string ActivePageName { get { return null == activePage ? "" : activePage.name; } }

    /// <summary>The top open popup, or null when none is open.</summary>
    public UIPopup FrontPopup { get { return popups.Count > 0 ? popups[popups.Count - 1] : null; } }

    /// <summary>
    /// The page already active at start, if any, is the active page.
    /// </summary>
    private void Start()
    {
        if (null == activePage)
        {
            foreach (UIPage page in GetComponentsInChildren<UIPage>(true))
            {
                if (page.gameObject.activeSelf)
                {
                    activePage = page;
                    break;
                }
            }
        }
    }

    private T FindByName<T>(string name) where T : Component
    {
        foreach (T item in GetComponentsInChildren<T>(true))
        {
            if (item.name == name)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Activates the named popup on top of the stack (moving it there if it was open already)
    /// and sends it OnShow(UIPopup).
    /// </summary>
    public void PushPopup(string popupName)
    {
        UIPopup popup = FindByName<UIPopup>(popupName);
        popups.Remove(popup);
        popups.Add(popup);
        popup.gameObject.SetActive(true);
        popup.gameObject.SendMessage("OnShow", popup, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Closes (deactivates) the front popup.
    /// </summary>
    public void PopPopup()
    {
        UIPopup popup = FrontPopup;
        popups.RemoveAt(popups.Count - 1);
        popup.gameObject.SetActive(false);
    }

    /// <summary>
    /// True when the named popup was open and is now the front one; false when it is not open.
    /// </summary>
    public bool BringPopupToFront(string popupName)
    {
        UIPopup popup = popups.Find(p => p.name == popupName);
        if (null == popup)
        {
            return false;
        }
        popups.Remove(popup);
        popups.Add(popup);
        return true;
    }

    /// <summary>
    /// Deactivates the active page and activates the named one.
    /// </summary>
    public void GoToPage(string pageName)
    {
        UIPage page = FindByName<UIPage>(pageName);
        if (null != activePage)
        {
            activePage.gameObject.SetActive(false);
        }
        activePage = page;
        page.gameObject.SetActive(true);
    }
}
