/*
 * One entry of a menu: it shows availability by text colour, shows its pointer while highlighted,
 * and on selection plays a sound, raises each attached GameEvent and opens a submenu if one is
 * set. Initialize stores the owning controller and reapplies the Available value set in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MenuOption : MonoBehaviour
{
    public TextMeshProUGUI OptionText;
    public Image Pointer;
    public GameEvent[] Events;
    public SoundScriptable MenuSelectSound;
    public MenuController SubMenuController;
    protected MenuController Controller;
    protected bool Active = false;
    public bool Available = true;
    public Color AvailableColor = Color.black;
    public Color UnavailableColor = Color.gray;
    public bool CloseMenuOnSelect = true;
    

    public void Initialize(MenuController menu)
    {
        Controller = menu;
        SetAvailable(Available);
    }

    public virtual void SetAvailable(bool available)
    {
        Available = available;
        if(available)
        {
            OptionText.color = AvailableColor;
        }
        else
        {
            OptionText.color = UnavailableColor;
        }
    }

    public virtual void Highlight()
    {
        Active = true;
        Pointer.enabled = true;
    }

    public virtual void Dehighlight()
    {
        Active = false;
        Pointer.enabled = false;
    }

    public virtual void Select()
    {
        AudioManager.Instance.Play(MenuSelectSound, 0f);
        // Events are raised in array order, before any submenu opens.
        foreach(GameEvent ev in Events)
        {
            ev.Raise();
        }
        if(SubMenuController != null)
        {
            SubMenuController.OpenMenu();
        }
    }
}
