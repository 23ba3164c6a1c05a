/*
 * Pushes a public property of the nearest ancestor DialogController onto a UI component on the
 * same GameObject, using reflection. Start finds the controller and the named property, splits
 * UIProperty into a component name and a property name, registers with UIBindings and pushes once.
 * UpdateUI then picks a Set method by component name; each reads the property, writes it to the
 * component only where it differs, and leaves a text form in mStringValue. GetValue and GetInfo
 * expose that text and the latest diagnostic, and OnDestroy unregisters.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Reflection;

// Binds a variable of a monobehaviour to
// a ui control

public class BindingComponent : MonoBehaviour
{
    /// <summary>
    /// Name of a public property on the controller, matched case-sensitively by GetProperty.
    /// </summary>
    public string    DataBinding;
    /// <summary>
    /// Target written as component and property joined by '.' or ',', for example "Text.Color".
    /// </summary>
    public string    UIProperty;
    public bool      UpdateOnChange;


    /// <summary>
    /// Both halves of UIProperty, set only when it splits into exactly two parts; while they are
    /// null, UpdateUI falls to its default case.
    /// </summary>
    private string  mUIComponent;
    private string  mUIProperty;
    /// <summary>
    /// The controller found by FindMyController, passed as the target of every reflective read.
    /// </summary>
    private UnityEngine.Object  mViewModel;
    private string  mStringValue;
    

    public PropertyInfo DataProperty;

    /// <summary>
    /// Latest diagnostic; set on failures and never cleared, so it can describe an earlier pass.
    /// </summary>
    private string info;
    
    public string UIObject
    {
        // A component's name is its GameObject's name, so this gives the controller object's name,
        // not the bound control's.
        get { return mViewModel.name; }
    }

    public string Component
    {
        get { return mUIComponent; }
    }

    public string Property
    {
        get { return mUIProperty; }
    }


	// Use this for initialization
	void Start () 
    {
        mViewModel = FindMyController();
        mStringValue = string.Empty;

        if(mViewModel == null)
        {
            Logger.Log("Error - Could not find the Dialog Controller for the binding: " + DataBinding + " -> " + UIProperty, 3);
            Logger.Log("****Error - Could not find the Dialog Controller for the binding: " + DataBinding + " -> " + UIProperty, 1);
            return;
        }

        // GetProperty without binding flags finds only public properties; a field of that name
        // leaves DataProperty null.
        DataProperty = mViewModel.GetType().GetProperty(DataBinding);

        // A missing property is logged but does not stop Start: parsing and registration go on,
        // and each UpdateUI then records the problem in info.
        if(DataProperty == null)
        {
            Logger.Log("Error - Could not find the Data Property for the binding: " + DataBinding + " -> " + UIProperty, 3);
            Logger.Log("****Error - Could not find the Dialog Controller for the binding: " + DataBinding + " -> " + UIProperty, 1);
        }


        // "RectTransform.PosX" gives {"RectTransform", "PosX"}; "Text" or "A.B.C" give a length
        // other than two, so the binding is neither registered nor pushed.
        string[] bindingSplit = UIProperty.Split(new char[] { '.', ',' });
        if (bindingSplit.Length != 2)
        {
            Logger.Log("Error - UI Property binding not correclty set.", 3);
            return;
        }

        mUIComponent = bindingSplit[0];
        mUIProperty = bindingSplit[1];

        UIBindings.Instance.AddBinding(this);

        UpdateUI();
	}

    void OnDestroy()
    {
        if (UIBindings.Instance == null)
            return;
        UIBindings.Instance.RemoveBinding(this);
    }

	// Update is called once per frame
	void Update () 
    {
    }


    public void UpdateUI()
    {
        if(mViewModel == null)
        {
            info = "View Model cannot be found";
            Logger.Log("View Model cannot be found", 1);
            return; 
        }

        if(DataProperty == null)
        { 
            info = "DataProperty cannot be found";
            return; 
        }

        // Preset so that paths that store no text, such as the Material cases, a missing component
        // or a null sprite, leave GetValue returning "null".
        mStringValue = "null";

        switch (mUIComponent) 
        {
            case "Text":
                SetText();
                break;
            case "RectTransform":
                SetRect();
                break;
            case "Image":
                SetImage();
                break;
            case "Button":
                SetButton();
                break;
            case "gameObject":
                SetObject();
                break;
            default:
                info = "Failed to find the UI Component " + mUIComponent;
                break;
        }
    }


    private DialogController FindMyController()
    {
        // The search starts at the parent, so a controller on this object itself is ignored. It
        // stops at the first DialogController or after checking an ancestor named "UI", and
        // returns null past the root. Example: a Label under a Panel without a controller, under a
        // Dialog with one, gets the Dialog's controller; if that Panel is named "UI", the result
        // is null.
        Transform parent = gameObject.transform;

        DialogController controller = null;
        do 
        {
            parent = parent.parent;
            if(parent == null)
                return null;
            controller = parent.gameObject.GetComponent<DialogController>();
            
        } 
        while (controller == null && parent.gameObject.name != "UI");

        return controller;
    }


    public string GetValue()
    {
        // Pushes first, so the text matches the property's current value, and the UI is refreshed
        // as a side effect.
        UpdateUI();
        return mStringValue;
    }

    public string GetInfo()
    {
        return info;
    }

    public void SetText()
    {
        Text text = gameObject.GetComponent<Text>();
        if(text == null)
        {
            Logger.Log("Text component is null.", 1);
            Logger.Log("Text component is null", 1);
            return;
        }

        switch (mUIProperty) 
        {
            case "Text":
                {
                    // These are unboxing or reference casts, so the property must be exactly
                    // string here, Color and Material below; a value of any other type throws
                    // InvalidCastException.
                    string value = (string)DataProperty.GetValue(mViewModel, null);
                    mStringValue = value;
                    // Writes only on change, so repeated pushes of unchanged data leave the
                    // component untouched.
                    if(text.text != value)
                        text.text = value;
                }
                break;
            case "Color":
                {
                    Color color = (Color)DataProperty.GetValue(mViewModel, null);
                    mStringValue = color.ToString();
                    if(text.color != color)
                        text.color = color;
                }
                break;
            case "Material":
                {
                    // Assigned on every push, with no comparison and no text recorded.
                    text.material = (Material)DataProperty.GetValue(mViewModel, null);
                }
                break;
            default:
                info = "Failed to find the Text Property " + mUIProperty;
                break;
        }
    }

    public void SetRect()
    {
        RectTransform trans = gameObject.GetComponent<RectTransform>();
        if(trans == null)
        {
            return;
        }

        switch (mUIProperty) 
        {
            case "Position":
                {
                    // Position maps to anchoredPosition; PosX and PosY replace one axis and
                    // rebuild the vector, keeping the other.
                    Vector2 value = (Vector2)DataProperty.GetValue(mViewModel, null);
                    mStringValue = value.ToString();
                    if(value != trans.anchoredPosition)
                        trans.anchoredPosition = value;
                }
                break;
            case "PosX":
                {
                    float value = (float)DataProperty.GetValue(mViewModel, null);
                    mStringValue = value.ToString();
                    if(value != trans.anchoredPosition.x)
                        trans.anchoredPosition = new Vector2(value, trans.anchoredPosition.y);
                }
                break;
            case "PosY":
                {
                    float value = (float)DataProperty.GetValue(mViewModel, null);
                    mStringValue = value.ToString();
                    if(value != trans.anchoredPosition.y)
                        trans.anchoredPosition = new Vector2(trans.anchoredPosition.x, value);
                }
                break;
            case "Width":
                {
                    // Width and Height write sizeDelta, which equals the rect's size only when the
                    // anchors on that axis coincide.
                    float value = (float)DataProperty.GetValue(mViewModel, null);
                    mStringValue = value.ToString();
                    if(value != trans.sizeDelta.x)
                        trans.sizeDelta = new Vector2(value, trans.sizeDelta.y);
                }
                break;
            case "Height":
                {
                    float value = (float)DataProperty.GetValue(mViewModel, null);
                    mStringValue = value.ToString();
                    if(value != trans.sizeDelta.y)
                        trans.sizeDelta = new Vector2(trans.sizeDelta.x, value);
                }
                break;
            case "AnchorMinX":
                {
                    float value = (float)DataProperty.GetValue(mViewModel, null);
                    mStringValue = value.ToString();
                    if(value != trans.anchorMin.x)
                        trans.anchorMin = new Vector2(value, trans.anchorMin.y);
                }
                break;
            case "AnchorMaxX":
                {
                    float value = (float)DataProperty.GetValue(mViewModel, null);
                    mStringValue = value.ToString();
                    if(value != trans.anchorMax.x)
                        trans.anchorMax = new Vector2(value, trans.anchorMax.y);
                }
                break;
            case "AnchorX":
                {
                    float value = (float)DataProperty.GetValue(mViewModel, null);
                    mStringValue = value.ToString();
                    // Pins both horizontal anchors to one value, for example 0.5 gives anchorMin.x
                    // = anchorMax.x = 0.5; it writes when either one differs.
                    if(value != trans.anchorMax.x || value != trans.anchorMin.x)
                    {
                        trans.anchorMax = new Vector2(value, trans.anchorMax.y);
                        trans.anchorMin = new Vector2(value, trans.anchorMin.y);
                    }
                }
                break;
            default:
                info = "Failed to find the Rect Transform Property " + mUIProperty;
                break;
        }
    }

    public void SetImage()
    {
        Image img = gameObject.GetComponent<Image>();
        if(img == null)
        {
            return;
        }

        switch (mUIProperty) 
        {
            case "SourceImage":
                {
                    Sprite value = (Sprite)DataProperty.GetValue(mViewModel, null);
                    if(value != null)
                    {
                        mStringValue = value.name;
                        // Sprites are compared by name, so a different sprite asset with the same
                        // name is not assigned.
                        if(img.sprite == null || img.sprite.name != value.name)
                            img.sprite = value;
                    }
                    else
                        info = "Sprite value in Data Binding " + DataProperty.Name + " is NULL";
                }
                break;
            case "Color":
                {
                    Color color = (Color)DataProperty.GetValue(mViewModel, null);
                    if(img.color != color)
                        img.color = color;
                    // Text is read back from the image after the write, so it matches what the
                    // component holds.
                    mStringValue = img.color.ToString();
                }
                break;
            case "Material":
                {
                    img.material = (Material)DataProperty.GetValue(mViewModel, null);
                }
                break;
            case "FillAmount":
                {
                    float value = (float)DataProperty.GetValue(mViewModel, null);
                    mStringValue = value.ToString();
                    img.fillAmount = value;
                }
                break;
            default:
                info = "Failed to find the Image Property " + mUIProperty;
                break;
        }
    }

    public void SetButton()
    {

    }

    public void SetObject()
    {
        GameObject go = gameObject;
        if(go == null)
        {
            return;
        }

        switch (mUIProperty) 
        {
            case "Active":
                {
                    // The property must be a bool. Only OnDestroy unregisters, so an object this
                    // hides stays registered with UIBindings.
                    bool value = (bool)DataProperty.GetValue(mViewModel, null);
                    mStringValue = value.ToString();
                    if(go.activeSelf != value)
                        go.SetActive(value);
                }
                break;
            default:
                info = "Failed to find the Image Property " + mUIProperty;
                break;
        }
    }
}
