/*
 * Keeps a list of BindingComponent objects and refreshes their UI on a timer. Each frame, Update
 * adds the elapsed time, and once it reaches BindingRefreshTime it resets and calls
 * UpdateAllBindings, which refreshes only bindings with UpdateOnChange set. Refresh(dataProperty)
 * updates only the bindings whose DataBinding matches, whatever their flag. Instance finds the
 * UIBindings on the GameObject named "Main" and caches it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class UIBindings : MonoBehaviour 
{
    public  float                       BindingRefreshTime;

    /// <summary>
    /// Seconds since the last refresh; resetting to 0 drops any overshoot, e.g. with 0.5 and 0.2 s
    /// frames: 0.2, 0.4, 0.6 refreshes, then 0.
    /// </summary>
    private float                       mRefreshtimer;
    private List<BindingComponent>      mBindings = new List<BindingComponent>();

    public List<BindingComponent> BindingsList
    {
        get { return mBindings; }
    }

    /**
     * Singleton Instance of this class
     */
    private static UIBindings _instance;

    /**
     * Property used to return a reference to the 
     * singleton instance of type UIBindings.
     */
    public static UIBindings Instance
    {
        get
        {
            //Check to see if there isn't an instance of this manager
            if (_instance == null)
            {
                GameObject go = GameObject.Find("Main");
                // Nothing is cached here, so the next access searches again.
                if (go == null)
                    return null;                                    
                _instance = go.GetComponent<UIBindings>();
            }
            return _instance;
        }
    }


	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        mRefreshtimer += Time.deltaTime;
        // A BindingRefreshTime of 0 or less refreshes every frame.
        if(mRefreshtimer >= BindingRefreshTime)
        {
            mRefreshtimer = 0;
            UpdateAllBindings();
        }
	}

    public void AddBinding(BindingComponent bc)
    {
        // A binding already in the list is not added again; the attempt is logged at level 3.
        if(!mBindings.Contains(bc))
        {
            mBindings.Add(bc);
        }
        else
            Logger.Log("You tried to add a binding with teh same property name you idiot!", 3);
    }

    public void RemoveBinding(BindingComponent bc)
    {
        if(mBindings.Contains(bc))
        {
            mBindings.Remove(bc);
        }
    }

    public void Refresh(string dataProperty)
    {
        for (int i = 0; i < mBindings.Count; i++) 
        {
            if(mBindings[i].DataBinding == dataProperty)
                mBindings[i].UpdateUI();
        }
    }

    public void UpdateAllBindings()
    {
        for (int i = 0; i < mBindings.Count; i++) 
        {
            if(mBindings[i].UpdateOnChange)
                mBindings[i].UpdateUI();
        }
    }
}
