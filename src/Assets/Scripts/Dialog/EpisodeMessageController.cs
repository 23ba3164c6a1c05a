/*
 * Event message dialog themed with the current episode's colors. Initialize colors the text and
 * buttons, collects every graphic under the panel except those in ExcludeFade, and makes them
 * transparent. Enter and Exit fade the backdrop and tween the alpha of those graphics and the
 * gradient material in or out. SetData fills the title and message and sizes the panel to fit.
 * OnClick runs the optional callback and closes the dialog, and once closed the episode manager
 * reparses its current and upcoming episodes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EpisodeMessageController : DialogController
{
    const float WIDTH = 540f;

    public GameObject Panel;
    public GameObject Darken;
    public Text EventTitle;

    public RectTransform TitleRect;

    public List<Graphic> ColoredGraphics;
    public List<Graphic> TopText;
    public List<Graphic> ButtonImages;
    public List<Graphic> MessageText;
    public List<Graphic> ExcludeFade;    

    public Text Message;

    RectTransform mPanelRect;
    System.Action mOnExit;

    List<Graphic> mPanelGraphics;
    Image mGradient;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        mPanelRect = Panel.GetComponent<RectTransform>();
       
        for(int i=0; i<ButtonImages.Count;++i)
        {
            ButtonImages[i].color = ColorUtils.LifeFocusButtonColor(LifeFocusType.Event);
        }

        for(int i=0; i<TopText.Count; ++i)
        {
            TopText[i].color = Utils.HexToColor(EpisodeManager.Instance.Current.Data.UpperTextColor);
        }

        for(int i=0; i<MessageText.Count;++i)
        {
            MessageText[i].color = Utils.HexToColor(EpisodeManager.Instance.Current.Data.MidTextColor);
        }

        // GetComponentsInChildren also returns the panel's own graphic, so the gradient image
        // fades too unless it is listed in ExcludeFade.
        Graphic[] gra = Panel.GetComponentsInChildren<Graphic>();

        mPanelGraphics = new List<Graphic>();
        for (int i=0; i<gra.Length; ++i)
        {
            if (!ExcludeFade.Contains(gra[i]))
            {
                mPanelGraphics.Add(gra[i]);
            }
        }

        mGradient = Panel.GetComponent<Image>();
        mGradient.material = ColorUtils.LargeDialogThemedGradient(LifeFocusType.Event);

        Darken.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        // Starts fully transparent so that Enter can fade the panel in.
        FadeIn(0);

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
        Fade(Darken, 0, .75f, .3f, Entered);
        Tween.CreateSequence("EpisodeFadeIn", gameObject).AddClip(Tween.OnUpdate(FadeIn, .5f, EaseType.EaseOutQuart)).Play();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        // The darken fade-out starts from 0.5 opacity.
        Fade(Darken, .5f, 0f, .5f, Exited, 0f, EaseType.EaseOutQuart);
        Tween.CreateSequence("GenericFadeOut", gameObject).AddClip(Tween.OnUpdate(FadeOut, .5f, EaseType.EaseOutQuart)).Play();
    }

    public override void Exited()
    {
        base.Exited();
        EpisodeManager.Instance.ParseCurrentAndUpcoming();
    }

    public void SetData(string text, System.Action onExit = null)
    {       
        string title = EpisodeManager.Instance.Current.DisplayName;

        mOnExit = onExit;
        Message.text = text;
        RectTransform panelRect = Panel.GetComponent<RectTransform>();

        const float TITLE_MARGIN = 100f;
        float tm = TITLE_MARGIN; 

        // A '^' in the title becomes a line break; a two-line title adds 40 units of margin and
        // moves the message up by 40.
        if (FormatTitle(title).Contains("\n"))
        {
            tm += 40f;
            RectTransform textRect = Message.GetComponent<RectTransform>();
            Vector2 pos = textRect.anchoredPosition;
            textRect.anchoredPosition = new Vector2(pos.x,pos.y+40f);
        }

        EventTitle.text = FormatTitle(title);

        // The message text is set before preferredHeight is read, so the height matches the new
        // text. Panel height is 170 + 80 + text height + title margin: text 120 high with a
        // one-line title gives 170 + 200 + 100 = 470, so the panel spans ±235 vertically and ±270
        // horizontally around its anchors.
        float textHeight = 80 + Message.preferredHeight;
        const float BUFFER = 170f;
        float panelHeight =BUFFER + textHeight + tm;       

        panelRect.offsetMin = new Vector2(-WIDTH/2, -panelHeight/2);
        panelRect.offsetMax = new Vector2(WIDTH/2, panelHeight/2);
    }

    string FormatTitle(string s)
    {
        return s.Replace('^', '\n').ToUpper();
    }

    public void OnClick()
    {
        if(mOnExit != null)
        {
            mOnExit();
        }

        DialogManager.Instance.Remove("EpisodeMessageDialog");        
    }

    void FadeIn(float f)
    {
        // Sets each graphic's alpha to f, replacing its original alpha; FadeOut uses 1 − f
        // instead.
        for(int i=0; i<mPanelGraphics.Count; ++i )
        {
            Color c = mPanelGraphics[i].color;
            mPanelGraphics[i].color = new Color(c.r, c.g, c.b, f);
        }

        mGradient.material.SetFloat("_Alpha", f);
    }

    void FadeOut(float f)
    {
        for (int i = 0; i < mPanelGraphics.Count; ++i)
        {
            Color c = mPanelGraphics[i].color;
            mPanelGraphics[i].color = new Color(c.r, c.g, c.b, 1f-f);
        }

        mGradient.material.SetFloat("_Alpha", 1f-f);
    }
}
