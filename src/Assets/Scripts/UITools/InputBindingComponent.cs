/*
 * Keeps an InputField and a string property of the nearest ancestor DialogController in step both
 * ways. Start finds the controller, property and field and stops at the first one missing. It then
 * listens for field edits and for the SetInputField signal, and seeds the field from the property.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Reflection;

// Binds Input Field Data to view/model
public class InputBindingComponent : MonoBehaviour 
{
    UnityEngine.Object mViewModel;

    public string DataBinding;
    PropertyInfo DataProperty;

    InputField mInput;

	// Use this for initialization
	void Start () 
    {
        mViewModel = FindMyController();
        
        if(mViewModel == null)
        {
            Logger.Log("Error - Could not find the Dialog Controller for the binding: " + DataBinding, 3);
            return;
        }

        DataProperty = mViewModel.GetType().GetProperty(DataBinding);

        if(DataProperty == null)
        {
            Logger.Log("Error - Could not find the Data Property for the binding: " + DataBinding, 3);
            return;
        }

        mInput = gameObject.GetComponent<InputField>();
        if(mInput == null)
        {
            Logger.Log("Error - There is not Input Component on the object " + gameObject.name, 3);
            return;
        }

        // Each edit writes the field's whole text into the property, so that property must accept
        // a string.
        mInput.onValueChanged.AddListener( (string s) => { InputChange(s); });

        Signal.AddListener<string, string>(SigType.SetInputField, SetFieldHandler, true);

        // A null property value leaves the field as authored.
        object value = DataProperty.GetValue(mViewModel, null);
        if(value != null)
            SetFieldHandler(DataBinding, value.ToString());

	}

    void OnDestroy()
    {
        Signal.RemoveListener<string, string>(SigType.SetInputField, SetFieldHandler);
    }

    private DialogController FindMyController()
    {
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


    public void InputChange(string s)
    {
        DataProperty.SetValue(mViewModel, mInput.text, null);
    }


    public void SetFieldHandler(string id, string content)
    {
        Logger.Log("RecievedSignal: " + id, 0);
        // Signals meant for other bindings are ignored; setting text here also fires
        // onValueChanged, which writes the content back through InputChange.
        if(id == DataBinding)
        {
            Logger.Log("Setting Input Field: " + id + " to " + content, 0);
            mInput.text = content;
        }
    }
}
