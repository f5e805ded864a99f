/*
 * Drives a step-by-step augmented-reality guide over a 3D machine model. Menu handlers pick a
 * guide by setting nav, the forward and backward handlers move that guide's phase counter, and
 * UpdateSif rebuilds the scene for the current nav and phase. UpdateSif hides every hand and
 * arrow, shows the ones for the step, and walks the model's renderers to record the parts to
 * highlight in highlights and materialpos, colouring them green in demo mode or hiding everything
 * else in real mode. Update reads the tracked VuMark each frame and then calls AnimateSif, which
 * blinks the recorded parts every half second or turns hand models. SaveSifMats stores material
 * colours when a guide opens, and RestoreSifMats writes them back before each step change and on
 * close, so the save has to come before any recolouring.
 */
using System;
using Vuforia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The public object fields are never assigned in this class, so they come from the Unity
/// inspector. nav selects the active screen: 0 at start, 1 the main menu, 2 quick start, 3 the
/// ecycle guide, 4 to 6 the three charger-choice pages, 7 to 12 the six charger guides and 13
/// recycling. Each guide keeps its own 1-based phase field. No phase field is reset when a guide
/// closes, so reopening a guide resumes at the step where it was left.
/// </summary>
public class main : MonoBehaviour
{
    /// <summary>
    /// Fetched from the Vuforia state manager in Start and read on every frame in Update. It is
    /// null until Start has run.
    /// </summary>
    VuMarkManager mVuMarkManager;
    public GameObject menu;
    /// <summary>
    /// Read by UpdateSif at every step. When on, the whole model stays visible with the highlighted
    /// part shown green. When off, only the highlighted renderers stay enabled. OnChangeModeToDemo
    /// and OnChangeModeToReal keep realmode set to the inverse of demomode.
    /// </summary>
    public Toggle demomode;
    public Toggle realmode;
    public GameObject quickstartmenu;
    public GameObject ecyclemenu;
    public GameObject recymenu;
    /// <summary>
    /// Panels that OnValidatePassword and OnValidateMode hide. Nothing in this class shows them
    /// again.
    /// </summary>
    public GameObject getpassword;
    public GameObject getmode;
    /// <summary>
    /// The three charger-choice pages, only one shown at a time. Going by which page each opener
    /// hides, page 1 leads to the canister and square guides, page 2 to the round and white guides,
    /// and page 3 to the blue pallet and pack guides.
    /// </summary>
    public GameObject chargermenu1;
    public GameObject chargermenu2;
    public GameObject chargermenu3;
    public GameObject canisterchargermenu;
    public GameObject bluepalletchargermenu;
    public GameObject squarechargermenu;
    public GameObject roundchargermenu;
    public GameObject packchargermenu;
    public GameObject whitechargermenu;
    /// <summary>
    /// Activated while a guide is open and deactivated by every close handler. The renderers
    /// UpdateSif highlights are the ones under sif413sub, collected into trs.
    /// </summary>
    public GameObject sif413;
    /// <summary>
    /// Used only by the recycling guide. UpdateSif activates it only while nav is 13, and
    /// AnimateSif turns it and toggles the renderers collected from it into packs.
    /// </summary>
    public GameObject pack;
    public GameObject sif413sub;
    /// <summary>
    /// The last VuMark target seen by Update. It is not cleared when tracking is lost, so the last
    /// instance stays in effect.
    /// </summary>
    public VuMarkTarget vumark;
    GameObject[] packobjects;
    /// <summary>
    /// Public screen selector; UpdateSif and AnimateSif both switch on it, so it must be set before
    /// UpdateSif runs.
    /// </summary>
    public int nav = -1;
    /// <summary>
    /// Three-digit number parsed from a VuMark instance id that begins with "SIF". It stays -1
    /// until such a target has been seen.
    /// </summary>
    int sif = -1;
    /// <summary>
    /// Flat list of saved material colours, with one entry per material of every renderer under
    /// sif413sub, in trs order and then material order. UpdateSif's running counter i walks the
    /// same order, so savemats[i] is the saved colour of the material it is visiting.
    /// </summary>
    Color[] savemats;
    /// <summary>
    /// Every Transform under sif413sub, the root included, captured once in Start. Children that
    /// are inactive at that moment are left out, and this order fixes how savemats is indexed.
    /// </summary>
    Transform[] trs;
    /// <summary>
    /// Every Transform under the pack model, the root included. Only the recycling branch of
    /// AnimateSif walks this array.
    /// </summary>
    Transform[] packs;
    /// <summary>
    /// The parts chosen by the latest UpdateSif for AnimateSif to blink. The array holds one, two
    /// or three entries depending on the step, and AnimateSif reads fixed slots such as [0] and
    /// [1]. Each phase branch there must therefore match the count UpdateSif filled for the same
    /// phase.
    /// </summary>
    GameObject[] highlights;
    /// <summary>
    /// For each entry of highlights, the savemats index of that part's first material. Quick start
    /// step 8 adds a material offset to it to restore colours.
    /// </summary>
    int[] materialpos;
    /// <summary>
    /// TickCount in milliseconds of the last blink toggle. UpdateSif resets it on every step, so
    /// the first toggle comes about 500 ms later. Recycling step 1 instead moves it on every frame,
    /// using it as the previous-frame time for turning the pack.
    /// </summary>
    int LASTT;
    /// <summary>
    /// Blink state shared by all guides, flipped between 0 and 1 by 1 - LASTSTATE, where 0 means
    /// the highlight is shown. UpdateSif does not reset it, so a new step may start in either
    /// state.
    /// </summary>
    int LASTSTATE;
    float RY;
    /// <summary>
    /// TickCount of the previous frame for the turning hands. The milliseconds elapsed since it,
    /// divided by 10, give the degrees to turn.
    /// </summary>
    int RYtime;
    /// <summary>
    /// On/off blink state for the recycling parts. It is separate from LASTSTATE and shared by all
    /// recycling steps, so a newly selected part may start its blink shown or hidden.
    /// </summary>
    bool sstat;
    /// <summary>
    /// Step counters that UpdateSif writes as "phase/total". The totals written there match the
    /// upper bounds checked by the forward handlers.
    /// </summary>
    public Text canisterchargermenulabel;
    public Text bluepalletchargermenulabel;
    public Text squarechargermenulabel;
    public Text roundchargermenulabel;
    public Text packchargermenulabel;
    public Text whitechargermenulabel;
    public Text qsmenulabel;
    public Text ecmenulabel;
    public Text recymenulabel;

    /// <summary>
    /// 1-based step counters, one per guide. In field order, the forward handlers cap them at 8, 6,
    /// 15, 4, 4, 4, 4, 2 and 2, and the backward handlers stop at 1.
    /// </summary>
    public int quickstartphase = 1;
    public int ecyclephase = 1;
    public int recyphase = 1;
    int canisterchargerphase = 1;
    int bluepalletchargerphase = 1;
    int squarechargerphase = 1;
    int roundchargerphase = 1;
    int packchargerphase = 1;
    int whitechargerphase = 1;

    /// <summary>
    /// Hand and arrow models for quick start steps 1 to 8; step 4 uses three arrows. UpdateSif
    /// hides them all and shows the ones for the current step, and AnimateSif sets triggers on the
    /// Animators under some of the hands.
    /// </summary>
    public GameObject hand1,arrow1;
    public GameObject hand2,arrow2;
    public GameObject hand3,arrow3;
    public GameObject hand4,arrow41,arrow42,arrow43;
    public GameObject hand5,arrow5;
    public GameObject hand6,arrow6;
    public GameObject hand7,arrow7;
    public GameObject hand8,arrow8;
    /// <summary>
    /// Next and previous buttons, one pair per guide. UpdateSif hides the forward one on the last
    /// step and the backward one on the first.
    /// </summary>
    public GameObject forward,backward;
    public GameObject forward2,backward2;
    public GameObject forward3,backward3;
    public GameObject forwardcanister,backwardcanister;
    public GameObject forwardbluepallet,backwardbluepallet;
    public GameObject forwardsquare,backwardsquare;
    public GameObject forwardround,backwardround;
    public GameObject forwardpack,backwardpack;
    public GameObject forwardwhite,backwardwhite;

    /// <summary>
    /// Models for the ecycle guide's six steps. Step 1 shows arrow1_1 with hand1_1, step 2 arrow1_1
    /// with hand1_2, step 3 arrow1_2 with hand1_1, step 4 arrow1_3 with hand1_3, step 5 only
    /// safety, and step 6 arrow1_4 with hand1_4.
    /// </summary>
    public GameObject hand1_1,arrow1_1,arrow1_2;
    public GameObject hand1_2,arrow1_3;
    public GameObject hand1_3,safety;
    public GameObject hand1_4,arrow1_4;

    /// <summary>
    /// Hand and arrow models for the charger guides, as UpdateSif shows them per nav: 7_x for
    /// canister, 8_x for blue pallet, 9_x for square, A for round, B for pack and C for white.
    /// </summary>
    public GameObject hand7_1,arrow7_1,arrow7_2,arrow7_3,arrow7_4;
    public GameObject hand8_1,arrow8_1,arrow8_2,arrow8_3;
    public GameObject hand9_1,arrow9_1,arrow9_2,arrow9_3,arrow9_4;
    /// <summary>
    /// AnimateSif keeps this object active in square steps 1 and 4 and switches it on and off as a
    /// whole in steps 2 and 3.
    /// </summary>
    public GameObject squarecharger;
    public GameObject handA_1,arrowA_1,arrowA_2,arrowA_3,arrowA_4;
    public GameObject handB_1,arrowB_1,arrowB_2;
    public GameObject handC_1,arrowC_1,arrowC_2;
    /// <summary>
    /// AnimateSif switches these on and off as whole objects: roundcharger in round steps 2 and 3,
    /// and the other two in both of their guides' steps.
    /// </summary>
    public GameObject roundcharger,packcharger,whitecharger;

    /// <summary>
    /// Parts of the pack model used by the recycling guide. AnimateSif compares them against packs
    /// entries by reference, so the other parts can stay shown while these blink. arrowre1 to
    /// arrowre7 belong, in turn, to the odd steps 3 to 15.
    /// </summary>
    public GameObject wp;
    public GameObject arrowre1;
    public GameObject blister1,blister2;
    public GameObject arrowre2;
    public GameObject arrowre3;
    public GameObject arrowre4;
    public GameObject arrowre5;
    public GameObject arrowre6;
    public GameObject arrowre7;
    public GameObject sca1,sca2;
    public GameObject sl1,sl2;
    public GameObject sc1,sc2;
    public GameObject rl1,rl2;
    public GameObject rc1,rc2;

    // Start is called before the first frame update
    void Start()
    {
        // GetComponentsInChildren includes the root and, with no argument, only active objects.
        // trs and packs are therefore fixed to what is active when the scene starts, and
        // SaveSifMats, RestoreSifMats and UpdateSif all rely on trs keeping this order.
        packs = pack.GetComponentsInChildren<Transform>();
        trs = sif413sub.GetComponentsInChildren<Transform>();
        // Update uses this manager on its first call, so it has to be fetched here.
        mVuMarkManager = TrackerManager.Instance.GetStateManager().GetVuMarkManager();
        // No guide is open yet. A value of 0 matches no case in AnimateSif or UpdateSif.
        nav = 0;
    }

    // Update is called once per frame
    void Update() {
        // If several VuMarks are tracked, each one overwrites vumark in turn and the last one
        // listed wins. With none tracked the loop does nothing and the previous target is kept.
        foreach (VuMarkBehaviour behaviour in mVuMarkManager.GetActiveBehaviours())
        {
            vumark = behaviour.VuMarkTarget;
        }

        if (vumark != null) {
            // For an id such as "SIF413", the first three characters match and characters 3 to 5
            // give 413. An id shorter than three characters makes Substring throw, and so does a
            // "SIF" id with fewer than three characters after it. Non-digits make Convert.ToInt32
            // throw a FormatException. Any of these ends this Update before AnimateSif runs.
            if (vumark.InstanceId.StringValue.Substring(0,3) == "SIF") {
                sif = Convert.ToInt32(vumark.InstanceId.StringValue.Substring(3,3));
            }
        }

        // Runs on every frame after the VuMark check, whatever nav is. Screens with no guide fall
        // through its switch.
        AnimateSif();
    }

    public void OnValidateMode() {
        // Closes the mode chooser. The chosen mode is not stored here; UpdateSif reads demomode
        // afresh at each step.
        getmode.SetActive(false);
        if (demomode.isOn) { // Demo Mode
        } else { //Real Mode
        }
        // Shows the model without opening a guide. nav is unchanged and UpdateSif is not called,
        // so nothing is highlighted yet.
        sif413.SetActive(true);
    }

    public void OnChangeModeToDemo() {
        // Keeps the two toggles opposite, with realmode becoming the inverse of demomode whichever
        // way demomode moved. Setting isOn raises the other toggle's change event only when its
        // value actually changes.
        if (demomode.isOn) {
            realmode.isOn = false;
        } else {
            realmode.isOn = true;
        }
    }

    public void OnChangeModeToReal() {
        // Mirror of OnChangeModeToDemo: demomode becomes the inverse of realmode.
        if (realmode.isOn) {
            demomode.isOn = false;
        } else {
            demomode.isOn = true;
        }
    }

    public void OnValidatePassword() {
        getpassword.SetActive(false);
    }

    public void OnClickCanisterCharger() {
        // Opens the canister guide from charger page 1. The order matters: nav must be set before
        // UpdateSif, which chooses what to build from it. SaveSifMats must run before UpdateSif
        // recolours anything, or the saved colours would be the highlighted ones. The guide
        // resumes at canisterchargerphase.
        nav = 7;
        chargermenu1.SetActive(false);
        canisterchargermenu.SetActive(true);
        sif413.SetActive(true);
        SaveSifMats();
        UpdateSif();
    }

    public void OnClickBluePalletCharger()
    {
        // Opens the blue pallet guide from charger page 3, with the same order of steps as the
        // canister opener.
        nav = 8;
        chargermenu3.SetActive(false);
        bluepalletchargermenu.SetActive(true);
        sif413.SetActive(true);
        SaveSifMats();
        UpdateSif();
    }

    public void OnClickSquareCharger() {
        // Opens the square guide from charger page 1.
        nav = 9;
        chargermenu1.SetActive(false);
        squarechargermenu.SetActive(true);
        sif413.SetActive(true);
        SaveSifMats();
        UpdateSif();
    }

    public void OnClickRoundCharger() {
        // Opens the round guide from charger page 2.
        nav = 10;
        chargermenu2.SetActive(false);
        roundchargermenu.SetActive(true);
        sif413.SetActive(true);
        SaveSifMats();
        UpdateSif();
    }

    public void OnClickPackCharger() {
        // Opens the pack guide from charger page 3.
        nav = 11;
        chargermenu3.SetActive(false);
        packchargermenu.SetActive(true);
        sif413.SetActive(true);
        SaveSifMats();
        UpdateSif();
    }

    public void OnClickWhiteCharger() {
        // Opens the white guide from charger page 2.
        nav = 12;
        chargermenu2.SetActive(false);
        whitechargermenu.SetActive(true);
        sif413.SetActive(true);
        SaveSifMats();
        UpdateSif();
    }

    public void OnClickChangeChargerBack() {
        // Returns from any charger page to the main menu. It hides all three pages because which
        // page is showing is known only through nav.
        nav = 1; // menu
        menu.SetActive(true);
        chargermenu1.SetActive(false);
        chargermenu2.SetActive(false);
        chargermenu3.SetActive(false);
    }

    public void OnClickChangeCharger() {
        // Shows charger page 1. Every charger guide's close handler calls this, so closing a guide
        // always lands on page 1 with nav set to 4, even for guides opened from pages 2 or 3.
        nav = 4;
        menu.SetActive(false);
        chargermenu1.SetActive(true);
        chargermenu2.SetActive(false);
        chargermenu3.SetActive(false);
    }

    public void OnClickChangeChargerMore() {
        // The "more" handlers cycle the pages from 1 to 2, then 2 to 3, then 3 back to 1, setting
        // nav to 5, 6 and 4.
        nav = 5;
        chargermenu1.SetActive(false);
        chargermenu2.SetActive(true);
        chargermenu3.SetActive(false);
    }

    public void OnClickChangeCharger2More() {
        nav = 6;
        chargermenu1.SetActive(false);
        chargermenu2.SetActive(false);
        chargermenu3.SetActive(true);
    }

    public void OnClickChangeCharger3More() {
        nav = 4;
        chargermenu1.SetActive(true);
        chargermenu2.SetActive(false);
        chargermenu3.SetActive(false);
    }

    public void OnClick2() {
        // Opens the ecycle guide from the main menu, saving colours before UpdateSif builds the
        // current step.
        nav = 3;
        menu.SetActive(false);
        ecyclemenu.SetActive(true);
        sif413.SetActive(true);
        SaveSifMats();
        UpdateSif();
    }

    public void OnClick3() {
        // Opens the recycling guide. Because nav is 13, UpdateSif also activates the pack model.
        nav = 13;
        menu.SetActive(false);
        recymenu.SetActive(true);
        sif413.SetActive(true);
        SaveSifMats();
        UpdateSif();
    }

    public void OnClick1() {
        // Opens the quick start guide from the main menu at the step stored in quickstartphase.
        nav = 2;
        menu.SetActive(false);
        quickstartmenu.SetActive(true);
        sif413.SetActive(true);
        SaveSifMats();
        UpdateSif();
    }

    public void OnClickClose1() {
        // Leaves quick start for the main menu. RestoreSifMats writes back the colours saved on
        // opening, but renderer enabled flags and shader blend modes set by UpdateSif stay as they
        // were.
        nav = 1;
        menu.SetActive(true);
        quickstartmenu.SetActive(false);
        sif413.SetActive(false);
        RestoreSifMats();
    }

    public void OnClickClose2() {
        // Leaves the ecycle guide in the same way as quick start.
        nav = 1;
        menu.SetActive(true);
        ecyclemenu.SetActive(false);
        sif413.SetActive(false);
        RestoreSifMats();
    }

    public void OnClickClose3() {
        // Leaves the recycling guide in the same way as quick start.
        nav = 1;
        menu.SetActive(true);
        recymenu.SetActive(false);
        sif413.SetActive(false);
        RestoreSifMats();
    }

    public void OnClickCanisterchargerClose() {
        // Calls OnClickChangeCharger first, which sets nav to 4 and shows page 1. It then hides
        // the model, restores colours and hides this guide's panel.
        OnClickChangeCharger();
        sif413.SetActive(false);
        RestoreSifMats();
        canisterchargermenu.SetActive(false);
    }

    public void OnClickBluepalletchargerClose()
    {
        OnClickChangeCharger();
        sif413.SetActive(false);
        RestoreSifMats();
        bluepalletchargermenu.SetActive(false);
    }

    public void OnClicksquarechargerClose() {
        OnClickChangeCharger();
        sif413.SetActive(false);
        RestoreSifMats();
        squarechargermenu.SetActive(false);
    }

    public void OnClickroundchargerClose() {
        OnClickChangeCharger();
        sif413.SetActive(false);
        RestoreSifMats();
        roundchargermenu.SetActive(false);
    }

    public void OnClickPackchargerClose() {
        OnClickChangeCharger();
        sif413.SetActive(false);
        RestoreSifMats();
        packchargermenu.SetActive(false);
    }

    public void OnClickWhitechargerClose() {
        OnClickChangeCharger();
        sif413.SetActive(false);
        RestoreSifMats();
        whitechargermenu.SetActive(false);
    }

    /// <summary>
    /// Sets a material colour and switches Unity Standard shader blending to suit it. An alpha of
    /// exactly 1 gives Opaque settings: _Mode 0, no blending, depth writes on, and the default
    /// render queue through -1. Any other alpha gives Transparent settings: _Mode 3, premultiplied
    /// One / OneMinusSrcAlpha blending, depth writes off, queue 3000. Materials without _Mode only
    /// get the colour. Nothing happens for null, for a material with no _Color, or when the colour
    /// is already equal; that last case also skips the mode check.
    /// </summary>
    void applymatcol(Material material, Color col) {
        if (material == null) {
            return;
        }
        if (material.HasProperty("_Color")) {
            if (material.color != col) {
                // The green highlight Color(0,1,0,1) has alpha 1, so a material in transparent
                // mode is made opaque. A saved colour with alpha 0.5 takes the other branch and
                // becomes transparent again.
                if (col.a == 1f) {
                    // The settings are only rewritten when _Mode differs, so materials already in
                    // the right mode are left alone.
                    if (material.HasProperty("_Mode") && material.GetFloat("_Mode") != 0f)
                    {
                        material.SetFloat("_Mode", 0f);
                        material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                        material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                        material.SetInt("_ZWrite", 1);
                        material.DisableKeyword("_ALPHATEST_ON");
                        material.DisableKeyword("_ALPHABLEND_ON");
                        material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                        // -1 makes the material use its shader's own render queue.
                        material.renderQueue = -1;
                    }
                } else {
                    if (material.HasProperty("_Mode") && material.GetFloat("_Mode") != 3f)
                    {
                        // _Mode 3 is the Standard shader's Transparent rendering mode. Enabling
                        // _ALPHAPREMULTIPLY_ON below selects the premultiplied path that matches
                        // the One / OneMinusSrcAlpha blend.
                        material.SetFloat("_Mode", 3f);
                        material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                        material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                        material.SetInt("_ZWrite", 0);
                        material.DisableKeyword("_ALPHATEST_ON");
                        material.DisableKeyword("_ALPHABLEND_ON");
                        material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                        // 3000 is the Transparent queue, so these materials draw after opaque
                        // geometry.
                        material.renderQueue = 3000;
                    }
                }
                material.color = col;
            }
        }
    }

    void SaveSifMats() {
        // Makes two passes over trs in the same order. The first counts every material of every
        // renderer so the array can be sized once, and the second copies each colour. Example:
        // renderers with 2, 1 and 3 materials give 6 entries, and the third renderer's second
        // material lands at index 4.
        int nsavemats = 0;
        int ctrs = trs.Length;
        for (int j = 0; j < ctrs; j++)
        {
            Renderer r = trs[j].GetComponent<Renderer>();
            if (r)
            {
                // Renderer.materials returns this renderer's own material instances, so colour
                // edits here and in UpdateSif do not reach shared material assets.
                nsavemats += r.materials.Length;
            }
        }
        savemats = new Color[nsavemats];
        int k = 0;
        for (int j = 0; j < ctrs; j++)
        {
            Renderer r = trs[j].GetComponent<Renderer>();
            if (r)
            {
                int cmats = r.materials.Length;
                for (int i = 0; i < cmats; i++)
                {
                    // A material with no _Color still takes a slot, filled with opaque black, so
                    // later indexes stay aligned with UpdateSif's counter and with RestoreSifMats.
                    if (r.materials[i].HasProperty("_Color"))
                    {
                        // Color is a struct, so the stored value does not follow later changes to
                        // the material.
                        savemats[k] = new Color(r.materials[i].color.r, r.materials[i].color.g, r.materials[i].color.b, r.materials[i].color.a);
                        k++;
                    } else {
                        savemats[k] = new Color(0f,0f,0f,1f);
                        k++;
                    }
                }
            }
        }
    }

    void RestoreSifMats() {
        // Walks trs in the order SaveSifMats used and writes savemats back with a running k. It
        // therefore depends on trs and each renderer's material count being unchanged since the
        // last save. Colours are set directly rather than through applymatcol, so shader blend
        // modes and disabled renderers stay as UpdateSif left them.
        int ctrs = trs.Length;
        int k = 0;
        for (int j = 0; j < ctrs; j++)
        {
            Renderer r = trs[j].GetComponent<Renderer>();
            if (r)
            {
                // Before the first save, savemats is null and nothing is written.
                if (savemats != null)
                {
                    int cmats = r.materials.Length;
                    for (int i = 0; i < cmats; i++)
                    {
                        r.materials[i].color = savemats[k++];
                    }
                }
            }
        }
    }

    void AnimateSif() {
        // Per-frame animation for the open step, chosen first by nav and then by that guide's
        // phase. Most branches blink: once more than 500 ms have passed since LASTT, they flip
        // LASTSTATE and show or hide the parts in highlights, so a part spends about half a second
        // on and half a second off. Environment.TickCount is in milliseconds and wraps around, but
        // unchecked int subtraction still gives the right elapsed time across the wrap.
        switch (nav) {
            case 9: //squarecharger
                switch (squarechargerphase) {
                    case 1: // highlight springs
                        // Steps 1 and 4 reactivate the whole squarecharger object on every frame,
                        // because the blink in steps 2 and 3 may have left it hidden.
                        squarecharger.SetActive(true);
                        RYtime = Environment.TickCount;
                        if ((Environment.TickCount - LASTT) > 500) {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            // The loop body does not use i, so it gives both renderers the same
                            // setting once per material. The outcome is a single toggle, and a
                            // highlight whose renderer has no materials is never toggled. Slots 0
                            // and 1 hold squareclamp1 and squareclamp2, recorded by UpdateSif in
                            // steps 1 and 4.
                            for (int i = 0, l = highlights[0].GetComponent<Renderer>().materials.Length; i < l; i++) {
                                if (LASTSTATE == 1) {
                                    highlights[0].GetComponent<Renderer>().enabled = false;
                                    highlights[1].GetComponent<Renderer>().enabled = false;
                                } else {
                                    highlights[0].GetComponent<Renderer>().enabled = true;
                                    highlights[1].GetComponent<Renderer>().enabled = true;
                                }
                            }
                        }
                        break;
                    case 2: // highlight top left knob
                    case 3: // highlight top right knob
                        // Steps 2 and 3 record no parts, so the whole squarecharger object is
                        // switched on while LASTSTATE is 0 and off while it is 1.
                        if ((Environment.TickCount - LASTT) > 500)
                        {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            squarecharger.SetActive(LASTSTATE == 0);
                        }
                        break;
                    case 4: // highlight grip nut
                        squarecharger.SetActive(true);
                        RYtime = Environment.TickCount;
                        if ((Environment.TickCount - LASTT) > 500)
                        {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            for (int i = 0, l = highlights[0].GetComponent<Renderer>().materials.Length; i < l; i++)
                            {
                                if (LASTSTATE == 1)
                                {
                                    highlights[0].GetComponent<Renderer>().enabled = false;
                                    highlights[1].GetComponent<Renderer>().enabled = false;
                                }
                                else
                                {
                                    highlights[0].GetComponent<Renderer>().enabled = true;
                                    highlights[1].GetComponent<Renderer>().enabled = true;
                                }
                            }
                        }
                        break;
                }
                break;

            case 11: //packcharger
                switch (packchargerphase) {
                    case 1: // heighlight pack
                    case 2: // hightlight side & flap
                        // Both pack steps blink the whole packcharger object rather than the
                        // recorded "pack" part.
                        if ((Environment.TickCount - LASTT) > 500)
                        {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            packcharger.SetActive(LASTSTATE == 0);
                        }
                        break;
                }
                break;

            case 12: //whitecharger
                switch (whitechargerphase) {
                    case 1: // highlight white bar
                    case 2: // highlight face
                        // Both white steps blink the whole whitecharger object rather than the
                        // recorded "white" part.
                        if ((Environment.TickCount - LASTT) > 500)
                        {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            whitecharger.SetActive(LASTSTATE == 0);
                        }
                        break;
                }
                break;

            case 10: //roundcharger
                switch (roundchargerphase) {
                    case 1: // highlight clamps
                        // Same scheme as the square guide: roundclamp1 and roundclamp2 blink in
                        // steps 1 and 4, and the whole roundcharger object blinks in steps 2 and
                        // 3.
                        roundcharger.SetActive(true);
                        RYtime = Environment.TickCount;
                        if ((Environment.TickCount - LASTT) > 500) {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            for (int i = 0, l = highlights[0].GetComponent<Renderer>().materials.Length; i < l; i++) {
                                if (LASTSTATE == 1) {
                                    highlights[0].GetComponent<Renderer>().enabled = false;
                                    highlights[1].GetComponent<Renderer>().enabled = false;
                                } else {
                                    highlights[0].GetComponent<Renderer>().enabled = true;
                                    highlights[1].GetComponent<Renderer>().enabled = true;
                                }
                            }
                        }
                        break;
                    case 2: // highlight top left knob
                    case 3: // highlight top right knob
                        if ((Environment.TickCount - LASTT) > 500)
                        {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            roundcharger.SetActive(LASTSTATE == 0);
                        }
                        break;
                    case 4: // highlight grip nut
                        roundcharger.SetActive(true);
                        RYtime = Environment.TickCount;
                        if ((Environment.TickCount - LASTT) > 500)
                        {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            for (int i = 0, l = highlights[0].GetComponent<Renderer>().materials.Length; i < l; i++)
                            {
                                if (LASTSTATE == 1)
                                {
                                    highlights[0].GetComponent<Renderer>().enabled = false;
                                    highlights[1].GetComponent<Renderer>().enabled = false;
                                }
                                else
                                {
                                    highlights[0].GetComponent<Renderer>().enabled = true;
                                    highlights[1].GetComponent<Renderer>().enabled = true;
                                }
                            }
                        }
                        break;
                }
                break;

            case 8: //bluepalletcharger
                switch (bluepalletchargerphase) {
                    case 1: // arrow of desired mode
                        // The OK trigger is set again on every frame while this step is shown.
                        hand8_1.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("OK"));
                        int deltaRYt8 = Environment.TickCount - RYtime;
                        RYtime = Environment.TickCount;
                        // The turn is elapsed milliseconds divided by 10 degrees about local Y,
                        // negative here and positive in step 4. At about 16 ms per frame that is
                        // 1.6 degrees per frame, roughly 100 degrees a second. Dividing the int
                        // delta by 10f keeps fractional degrees, and because UpdateSif resets
                        // RYtime, the first delta of a step is near zero.
                        hand8_1.transform.Rotate(0f,-(deltaRYt8 / 10f),0f);
                        break;
                    case 2: // highlight contact
                    case 3: // highlight contact
                        if ((Environment.TickCount - LASTT) > 500)
                        {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            // Steps 2 and 3 blink by switching the recorded bluepalletrcharger
                            // object active and inactive rather than its renderer.
                            highlights[0].SetActive(LASTSTATE == 0);
                        }
                        break;
                    case 4: // arrow of desired mode
                        hand8_1.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("OK"));
                        int deltaRYt81 = Environment.TickCount - RYtime;
                        RYtime = Environment.TickCount;
                        hand8_1.transform.Rotate(0f,(deltaRYt81 / 10f),0f);
                        break;
                }
                break;

            case 7: //canistercharger
                switch (canisterchargerphase) {
                    case 1: // arrow of desired mode
                        // Step 1 turns hand7_1 in the negative direction while blinking nut1 and
                        // nut3, which UpdateSif recorded in slots 0 and 1. Step 4 does the same
                        // with the turn reversed.
                        hand7_1.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("OK"));
                        int deltaRYt = Environment.TickCount - RYtime;
                        RYtime = Environment.TickCount;
                        hand7_1.transform.Rotate(0f,-(deltaRYt / 10f),0f);
                        // highlight knob
                        if ((Environment.TickCount - LASTT) > 500)
                        {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            for (int i = 0, l = highlights[0].GetComponent<Renderer>().materials.Length; i < l; i++)
                            {
                                if (LASTSTATE == 1)
                                {
                                    highlights[0].GetComponent<Renderer>().enabled = false;
                                    highlights[1].GetComponent<Renderer>().enabled = false;
                                }
                                else
                                {
                                    highlights[0].GetComponent<Renderer>().enabled = true;
                                    highlights[1].GetComponent<Renderer>().enabled = true;
                                }
                            }
                        }
                        break;
                    case 2: // highlight charger
                    case 3: // highlight tank fill
                        if ((Environment.TickCount - LASTT) > 500)
                        {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            // Steps 2 and 3 switch the recorded canistercharger object active and
                            // inactive.
                            highlights[0].SetActive(LASTSTATE == 0);
                        }
                        break;
                    case 4: // arrow of desired mode
                        hand7_1.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("OK"));
                        int deltaRYt2 = Environment.TickCount - RYtime;
                        RYtime = Environment.TickCount;
                        hand7_1.transform.Rotate(0f,(deltaRYt2 / 10f),0f);
                        if ((Environment.TickCount - LASTT) > 500)
                        {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            for (int i = 0, l = highlights[0].GetComponent<Renderer>().materials.Length; i < l; i++)
                            {
                                if (LASTSTATE == 1)
                                {
                                    highlights[0].GetComponent<Renderer>().enabled = false;
                                    highlights[1].GetComponent<Renderer>().enabled = false;
                                }
                                else
                                {
                                    highlights[0].GetComponent<Renderer>().enabled = true;
                                    highlights[1].GetComponent<Renderer>().enabled = true;
                                }
                            }
                        }
                        break;
                }
                break;

            case 13: //recycle EcoPack
                switch (recyphase) {
                    case 1: // highlight EcoPack
                        // Recycling works on packs, the renderers under the pack model, not on
                        // highlights. Step 1 shows every pack renderer and turns the pack about Y.
                        // Here LASTT is the previous-frame time and moves on every frame, so 20 ms
                        // since the last frame turns it 2 degrees.
                        for (int i = 0; i < packs.Length; i++) {
                            Renderer r = packs[i].GetComponent<Renderer>();
                            if (r) {
                                r.enabled = true;
                            }
                        }
                        int yt = Environment.TickCount - LASTT;
                        LASTT = Environment.TickCount;
                        pack.transform.Rotate(new Vector3(0, yt / 10f, 0));
                        break;
                    case 2: // highlight Wunderpelle
                        for (int i = 0; i < packs.Length; i++) {
                            // Even steps from 2 to 14 keep every other pack renderer shown and
                            // blink one part or pair with sstat. The blinked part is skipped by
                            // reference so this loop does not switch it back on against the blink.
                            if (packs[i].gameObject != wp)
                            {
                                Renderer r = packs[i].GetComponent<Renderer>();
                                if (r)
                                {
                                    r.enabled = true;
                                }
                            }
                        }
                        int yt2 = Environment.TickCount - LASTT;
                        if (yt2 > 500) {
                            LASTT = Environment.TickCount;
                            sstat = !sstat;
                            wp.GetComponent<Renderer>().enabled = sstat;
                        }
                        break;
                    case 3: // arrow showing interaction with Wundepelle
                        // Odd steps from 3 to 15 hide every pack renderer and then re-enable only
                        // the part of the step before, leaving it alone on screen.
                        for (int i = 0; i < packs.Length; i++) {
                            Renderer r = packs[i].GetComponent<Renderer>();
                            if (r) {
                                r.enabled = false;
                            }
                        }
                        wp.GetComponent<Renderer>().enabled = true;
                        break;
                    case 4: // highlight Blister
                        for (int i = 0; i < packs.Length; i++) {
                            if (packs[i].gameObject != blister1 && packs[i].gameObject != blister2)
                            {
                                Renderer r = packs[i].GetComponent<Renderer>();
                                if (r)
                                {
                                    r.enabled = true;
                                }
                            }
                        }
                        // Step 4 also makes sure the wp object is active, then blinks blister1 and
                        // blister2 together.
                        wp.SetActive(true);
                        int yt4 = Environment.TickCount - LASTT;
                        if (yt4 > 500) {
                            LASTT = Environment.TickCount;
                            sstat = !sstat;
                            blister1.GetComponent<Renderer>().enabled = sstat;
                            blister2.GetComponent<Renderer>().enabled = sstat;
                        }
                        break;
                    case 5: // arrow showing interaction with Blister
                        for (int i = 0; i < packs.Length; i++) {
                            Renderer r = packs[i].GetComponent<Renderer>();
                            if (r) {
                                r.enabled = false;
                            }
                        }
                        blister1.GetComponent<Renderer>().enabled = true;
                        blister2.GetComponent<Renderer>().enabled = true;
                        break;
                    case 6: // highlight Small Circle Air Cleaning
                        // Steps 6 to 15 repeat the pattern of steps 4 and 5 with the sca, sl, sc,
                        // rl and rc pairs in turn.
                        for (int i = 0; i < packs.Length; i++) {
                            if (packs[i].gameObject != sca1 && packs[i].gameObject != sca2)
                            {
                                Renderer r = packs[i].GetComponent<Renderer>();
                                if (r)
                                {
                                    r.enabled = true;
                                }
                            }
                        }
                        int yt6 = Environment.TickCount - LASTT;
                        if (yt6 > 500) {
                            LASTT = Environment.TickCount;
                            sstat = !sstat;
                            sca1.GetComponent<Renderer>().enabled = sstat;
                            sca2.GetComponent<Renderer>().enabled = sstat;
                        }
                        break;
                    case 7: // arrow showing interaction with Small Circle Air Cleaning
                        for (int i = 0; i < packs.Length; i++) {
                            Renderer r = packs[i].GetComponent<Renderer>();
                            if (r) {
                                r.enabled = false;
                            }
                        }
                        sca1.GetComponent<Renderer>().enabled = true;
                        sca2.GetComponent<Renderer>().enabled = true;
                        break;
                    case 8: // highlight Small Lever Air Cleaning
                        for (int i = 0; i < packs.Length; i++) {
                            if (packs[i].gameObject != sl1 && packs[i].gameObject != sl2)
                            {
                                Renderer r = packs[i].GetComponent<Renderer>();
                                if (r)
                                {
                                    r.enabled = true;
                                }
                            }
                        }
                        int yt8 = Environment.TickCount - LASTT;
                        if (yt8 > 500) {
                            LASTT = Environment.TickCount;
                            sstat = !sstat;
                            sl1.GetComponent<Renderer>().enabled = sstat;
                            sl2.GetComponent<Renderer>().enabled = sstat;
                        }
                        break;
                    case 9: // arrow showing interaction with Small Lever Air Cleaning
                        for (int i = 0; i < packs.Length; i++) {
                            Renderer r = packs[i].GetComponent<Renderer>();
                            if (r) {
                                r.enabled = false;
                            }
                        }
                        sl1.GetComponent<Renderer>().enabled = true;
                        sl2.GetComponent<Renderer>().enabled = true;
                        break;
                    case 10: // highlight Small Circle Air Cleaning
                        for (int i = 0; i < packs.Length; i++) {
                            if (packs[i].gameObject != sc1 && packs[i].gameObject != sc2)
                            {
                                Renderer r = packs[i].GetComponent<Renderer>();
                                if (r)
                                {
                                    r.enabled = true;
                                }
                            }
                        }
                        int yt10 = Environment.TickCount - LASTT;
                        if (yt10 > 500) {
                            LASTT = Environment.TickCount;
                            sstat = !sstat;
                            sc1.GetComponent<Renderer>().enabled = sstat;
                            sc2.GetComponent<Renderer>().enabled = sstat;
                        }
                        break;
                    case 11: // arrow showing interaction with Small Circle Air Cleaning
                        for (int i = 0; i < packs.Length; i++) {
                            Renderer r = packs[i].GetComponent<Renderer>();
                            if (r) {
                                r.enabled = false;
                            }
                        }
                        sc1.GetComponent<Renderer>().enabled = true;
                        sc2.GetComponent<Renderer>().enabled = true;
                        break;
                    case 12: // highlight Round Lever Air Cleaning
                        for (int i = 0; i < packs.Length; i++) {
                            if (packs[i].gameObject != rl1 && packs[i].gameObject != rl2)
                            {
                                Renderer r = packs[i].GetComponent<Renderer>();
                                if (r)
                                {
                                    r.enabled = true;
                                }
                            }
                        }
                        int yt12 = Environment.TickCount - LASTT;
                        if (yt12 > 500) {
                            LASTT = Environment.TickCount;
                            sstat = !sstat;
                            rl1.GetComponent<Renderer>().enabled = sstat;
                            rl2.GetComponent<Renderer>().enabled = sstat;
                        }
                        break;
                    case 13: // arrow showing interaction with Round Lever Air Cleaning
                        for (int i = 0; i < packs.Length; i++) {
                            Renderer r = packs[i].GetComponent<Renderer>();
                            if (r) {
                                r.enabled = false;
                            }
                        }
                        rl1.GetComponent<Renderer>().enabled = true;
                        rl2.GetComponent<Renderer>().enabled = true;
                        break;
                    case 14: // highlight Round Circle Air Cleaning
                        for (int i = 0; i < packs.Length; i++) {
                            if (packs[i].gameObject != rc1 && packs[i].gameObject != rc2)
                            {
                                Renderer r = packs[i].GetComponent<Renderer>();
                                if (r)
                                {
                                    r.enabled = true;
                                }
                            }
                        }
                        int yt14 = Environment.TickCount - LASTT;
                        if (yt14 > 500) {
                            LASTT = Environment.TickCount;
                            sstat = !sstat;
                            rc1.GetComponent<Renderer>().enabled = sstat;
                            rc2.GetComponent<Renderer>().enabled = sstat;
                        }
                        break;
                    case 15: // arrow showing interaction with Round Circle Air Cleaning
                        for (int i = 0; i < packs.Length; i++) {
                            Renderer r = packs[i].GetComponent<Renderer>();
                            if (r) {
                                r.enabled = false;
                            }
                        }
                        rc1.GetComponent<Renderer>().enabled = true;
                        rc2.GetComponent<Renderer>().enabled = true;
                        break;
                }
                break;

            case 3: //ecyclemenu
                switch (ecyclephase) {
                    case 1: // highlight Emergency Stop
                        // Step 1 blinks the emergency part recorded by UpdateSif, setting its
                        // first material's emission colour to red at each toggle. Each time the
                        // part reappears, hand1_1's Idle trigger is set.
                        if ((Environment.TickCount - LASTT) > 500) {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            Material mat = highlights[0].GetComponent<Renderer>().materials[0];
                            mat.SetColor("_EmissionColor", new Color(1f,0f,0f));
                            for (int i = 0, l = highlights[0].GetComponent<Renderer>().materials.Length; i < l; i++) {
                                if (LASTSTATE == 1) {
                                    highlights[0].GetComponent<Renderer>().enabled = false;
                                } else {
                                    hand1_1.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("Idle"));
                                    highlights[0].GetComponent<Renderer>().enabled = true;
                                }
                            }
                        }
                        break;
                    case 2: // press E Stop
                        // Step 2 keeps the part visible. Instead it alternates hand1_2 between OK
                        // and Idle together with the emission colour between red and black, so the
                        // press and the glow switch together every 500 ms.
                        if ((Environment.TickCount - LASTT) > 500) {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            if (LASTSTATE == 1) {
                                hand1_2.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("OK"));
                                Material mat = highlights[0].GetComponent<Renderer>().materials[0];
                                mat.SetColor("_EmissionColor", new Color(1f, 0f, 0f));
                            } else {
                                hand1_2.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("Idle"));
                                highlights[0].GetComponent<Renderer>().materials[0].SetColor("_EmissionColor", new Color(0f, 0f, 0f));
                            }
                        }
                        break;
                    case 3: // press E Stop
                        // Step 3 blinks the emergency part again with red emission and sets no
                        // hand trigger.
                        if ((Environment.TickCount - LASTT) > 500) {
                            Material mat = highlights[0].GetComponent<Renderer>().materials[0];
                            mat.SetColor("_EmissionColor", new Color(1f, 0f, 0f));
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            for (int i = 0, l = highlights[0].GetComponent<Renderer>().materials.Length; i < l; i++) {
                                if (LASTSTATE == 1) {
                                    highlights[0].GetComponent<Renderer>().enabled = false;
                                } else {
                                    highlights[0].GetComponent<Renderer>().enabled = true;
                                }
                            }
                        }
                        break;
                    case 4: // highlight HMI Alarm
                        // Step 4 blinks hmialarm. hand1_3 gets OK as the part disappears and Idle
                        // as it returns.
                        if ((Environment.TickCount - LASTT) > 500) {
                            Material mat = highlights[0].GetComponent<Renderer>().materials[0];
                            mat.SetColor("_EmissionColor", new Color(1f, 0f, 0f));
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            for (int i = 0, l = highlights[0].GetComponent<Renderer>().materials.Length; i < l; i++) {
                                if (LASTSTATE == 1) {
                                    hand1_3.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("OK"));
                                    highlights[0].GetComponent<Renderer>().enabled = false;
                                } else {
                                    hand1_3.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("Idle"));
                                    highlights[0].GetComponent<Renderer>().enabled = true;
                                }
                            }
                        }
                        break;
                    // Step 5 only shows the safety object that UpdateSif enabled. Nothing animates
                    // here, which also means the highlights that UpdateSif set to null in this
                    // step are never read.
                    case 5:
                        break;
                    case 6: // highlight HMI Reset
                        // Step 6 blinks hmireset with hand1_4 alternating between Point and Idle.
                        if ((Environment.TickCount - LASTT) > 500) {
                            LASTT = Environment.TickCount;
                            Material mat = highlights[0].GetComponent<Renderer>().materials[0];
                            mat.SetColor("_EmissionColor", new Color(1f, 0f, 0f));
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            for (int i = 0, l = highlights[0].GetComponent<Renderer>().materials.Length; i < l; i++) {
                                if (LASTSTATE == 1) {
                                    hand1_4.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("Point"));
                                    highlights[0].GetComponent<Renderer>().enabled = false;
                                } else {
                                    hand1_4.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("Idle"));
                                    highlights[0].GetComponent<Renderer>().enabled = true;
                                }
                            }
                        }
                        break;
                }
                break;

            case 2: //quickstartmenu
                switch (quickstartphase) {
                    case 1: // highlight power switch
                        // Step 1 blinks the powerswitch renderer without a hand trigger.
                        if ((Environment.TickCount - LASTT) > 500) {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            for (int i = 0, l = highlights[0].GetComponent<Renderer>().materials.Length; i < l; i++) {
                                if (LASTSTATE == 1) {
                                    highlights[0].GetComponent<Renderer>().enabled = false;
                                } else {
                                    highlights[0].GetComponent<Renderer>().enabled = true;
                                }
                            }
                        }
                        break;
                    case 2: // turn power on
                        // Steps 2, 3, 6, 7 and 8 blink their one recorded part while their hand
                        // goes to OK or Point as the part disappears and back to Idle as it
                        // returns.
                        if ((Environment.TickCount - LASTT) > 500) {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            for (int i = 0, l = highlights[0].GetComponent<Renderer>().materials.Length; i < l; i++) {
                                if (LASTSTATE == 1) {
                                    hand2.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("OK"));
                                    highlights[0].GetComponent<Renderer>().enabled = false;
                                } else {
                                    hand2.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("Idle"));
                                    highlights[0].GetComponent<Renderer>().enabled = true;
                                }
                            }
                        }
                        break;
                    case 3: // connect brush/broom to vibrator head
                        if ((Environment.TickCount - LASTT) > 500) {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            for (int i = 0, l = highlights[0].GetComponent<Renderer>().materials.Length; i < l; i++) {
                                if (LASTSTATE == 1) {
                                    hand3.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("OK"));
                                    highlights[0].GetComponent<Renderer>().enabled = false;
                                } else {
                                    hand3.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("Idle"));
                                    highlights[0].GetComponent<Renderer>().enabled = true;
                                }
                            }
                        }
                        break;
                    case 4: // fill reservoir
                        // Step 4 uses all three slots, tankr, tankb and tanky, in the order
                        // UpdateSif stored them, and hides or shows them together.
                        if ((Environment.TickCount - LASTT) > 500) {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            // Goes over all three tanks. Re-sending the trigger on each pass has no
                            // further effect.
                            for (int j = 0; j < highlights.Length; j++) {
                                for (int i = 0, l = highlights[j].GetComponent<Renderer>().materials.Length; i < l; i++) {
                                    if (LASTSTATE == 1) {
                                        hand4.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("OK"));
                                        highlights[j].GetComponent<Renderer>().enabled = false;
                                    } else {
                                        hand4.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("Idle"));
                                        highlights[j].GetComponent<Renderer>().enabled = true;
                                    }
                                }
                            }
                        }
                        break;
                    case 6: // start HMI
                        if ((Environment.TickCount - LASTT) > 500) {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            for (int i = 0, l = highlights[0].GetComponent<Renderer>().materials.Length; i < l; i++) {
                                if (LASTSTATE == 1) {
                                    hand6.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("Point"));
                                    highlights[0].GetComponent<Renderer>().enabled = false;
                                } else {
                                    hand6.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("Idle"));
                                    highlights[0].GetComponent<Renderer>().enabled = true;
                                }
                            }
                        }
                        break;
                    case 7: // press process
                        if ((Environment.TickCount - LASTT) > 500) {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            for (int i = 0, l = highlights[0].GetComponent<Renderer>().materials.Length; i < l; i++) {
                                if (LASTSTATE == 1) {
                                    hand7.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("OK"));
                                    highlights[0].GetComponent<Renderer>().enabled = false;
                                } else {
                                    hand7.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("Idle"));
                                    highlights[0].GetComponent<Renderer>().enabled = true;
                                }
                            }
                        }
                        break;
                    case 8: // stop HMI
                        if ((Environment.TickCount - LASTT) > 500) {
                            LASTT = Environment.TickCount;
                            LASTSTATE = 1 - LASTSTATE;
                            for (int i = 0, l = highlights[0].GetComponent<Renderer>().materials.Length; i < l; i++) {
                                if (LASTSTATE == 1) {
                                    hand8.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("Point"));
                                    highlights[0].GetComponent<Renderer>().enabled = false;
                                } else {
                                    hand8.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("Idle"));
                                    // In step 8 the loop uses i: as the stop button reappears,
                                    // each material gets its saved colour back through
                                    // applymatcol, using materialpos[0] + i as its savemats index.
                                    // In demo mode the green from UpdateSif is therefore replaced
                                    // by the original colours on the first on-phase. Example: if
                                    // the button's first material sits at index 12, its second is
                                    // restored from savemats[13].
                                    applymatcol(highlights[0].GetComponent<Renderer>().materials[i], savemats[materialpos[0] + i]);
                                    highlights[0].GetComponent<Renderer>().enabled = true;
                                }
                            }
                        }
                        break;
                }
                break;
        }
    }

    void UpdateSif() {
        // Rewrites all nine step labels, whatever guide is open. For example, a quickstartphase of
        // 3 shows "3/8".
        canisterchargermenulabel.text = canisterchargerphase.ToString() + "/4";
        bluepalletchargermenulabel.text = bluepalletchargerphase.ToString() + "/4";
        squarechargermenulabel.text = squarechargerphase.ToString() + "/4";
        roundchargermenulabel.text = roundchargerphase.ToString() + "/4";
        packchargermenulabel.text = packchargerphase.ToString() + "/2";
        whitechargermenulabel.text = whitechargerphase.ToString() + "/2";
        qsmenulabel.text = quickstartphase.ToString() + "/8";
        ecmenulabel.text = ecyclephase.ToString() + "/6";
        recymenulabel.text = recyphase.ToString() + "/15";
        {
            // i advances once per material of every renderer in trs, exactly as SaveSifMats's k
            // did, so savemats[i] and materialpos line up with the material being visited.
            int i = 0;
            // Starting LASTT at the current time delays the first blink toggle to about 500 ms
            // after a step change.
            LASTT = Environment.TickCount;
            // The turning hands start again from no elapsed time.
            RYtime = Environment.TickCount;

            // Everything is hidden first so that only the models for the new step are shown. The
            // blocks below enable just those.
            arrow1.SetActive(false);
            hand1.SetActive(false);
            arrow2.SetActive(false);
            hand2.SetActive(false);
            arrow3.SetActive(false);
            hand3.SetActive(false);
            arrow41.SetActive(false);
            arrow42.SetActive(false);
            arrow43.SetActive(false);
            hand4.SetActive(false);
            arrow5.SetActive(false);
            hand5.SetActive(false);
            arrow6.SetActive(false);
            hand6.SetActive(false);
            arrow7.SetActive(false);
            hand7.SetActive(false);
            arrow8.SetActive(false);
            hand8.SetActive(false);
            arrow1_1.SetActive(false);
            hand1_1.SetActive(false);
            arrow1_2.SetActive(false);
            arrow1_3.SetActive(false);
            hand1_3.SetActive(false);
            safety.SetActive(false);
            arrow1_4.SetActive(false);
            hand1_4.SetActive(false);
            hand1_2.SetActive(false);
            arrow7_1.SetActive(false);
            arrow7_2.SetActive(false);
            arrow7_3.SetActive(false);
            arrow7_4.SetActive(false);
            hand7_1.SetActive(false);
            arrow8_1.SetActive(false);
            arrow8_2.SetActive(false);
            arrow8_3.SetActive(false);
            hand8_1.SetActive(false);
            hand9_1.SetActive(false);
            arrow9_1.SetActive(false);
            arrow9_2.SetActive(false);
            arrow9_3.SetActive(false);
            arrow9_4.SetActive(false);
            handA_1.SetActive(false);
            arrowA_1.SetActive(false);
            arrowA_2.SetActive(false);
            arrowA_3.SetActive(false);
            arrowA_4.SetActive(false);
            handB_1.SetActive(false);
            arrowB_1.SetActive(false);
            arrowB_2.SetActive(false);
            handC_1.SetActive(false);
            arrowC_1.SetActive(false);
            arrowC_2.SetActive(false);
            arrowre1.SetActive(false);
            arrowre2.SetActive(false);
            arrowre3.SetActive(false);
            arrowre4.SetActive(false);
            arrowre5.SetActive(false);
            arrowre6.SetActive(false);
            arrowre7.SetActive(false);

            // Forward is hidden on the last step and backward on the first. The white guide has 2
            // steps, so step 1 shows only forward and step 2 only backward.
            if (nav == 12) { // whitecharger
                forwardwhite.SetActive(whitechargerphase != 2);
                backwardwhite.SetActive(whitechargerphase != 1);
            }
            if (nav == 11) { // packcharger
                forwardpack.SetActive(packchargerphase != 2);
                backwardpack.SetActive(packchargerphase != 1);
            }
            if (nav == 10) { // roundcharger
                forwardround.SetActive(roundchargerphase != 4);
                backwardround.SetActive(roundchargerphase != 1);
            }
            if (nav == 9) { // squarecharger
                forwardsquare.SetActive(squarechargerphase != 4);
                backwardsquare.SetActive(squarechargerphase != 1);
            }
            if (nav == 8) { // bluepalletcharger
                forwardbluepallet.SetActive(bluepalletchargerphase != 4);
                backwardbluepallet.SetActive(bluepalletchargerphase != 1);
            }
            if (nav == 7) { // canistercharger
                forwardcanister.SetActive(canisterchargerphase != 4);
                backwardcanister.SetActive(canisterchargerphase != 1);
            }
            if (nav == 2) { // quick start
                forward.SetActive(quickstartphase != 8);
                backward.SetActive(quickstartphase != 1);
            }
            if (nav == 3) { // ecycle
                forward2.SetActive(ecyclephase != 6);
                backward2.SetActive(ecyclephase != 1);
            }
            // The pack model is active only in the recycling guide, and any UpdateSif call for
            // another guide deactivates it.
            if (nav == 13) { // recycle
                forward3.SetActive(recyphase != 15);
                backward3.SetActive(recyphase != 1);
                pack.SetActive(true);
            } else {
                pack.SetActive(false);
            }

            // For each guide, shows the step's hands and arrows, then marks the parts to highlight
            // and sets every renderer according to the mode.
            switch (nav) {
                case 9: // squarecharger
                    switch (squarechargerphase) {
                        case 1: // highlight squa.clamps
                        case 2: // highlight top left knob
                        case 3: // highlight top right knob
                        case 4: // highlight grip nut
                            if (squarechargerphase == 2)
                            {
                                arrow9_3.SetActive(true);
                            }
                            if (squarechargerphase == 3)
                            {
                                arrow9_4.SetActive(true);
                            }
                            // | is the non-short-circuit OR; for two bools it gives the same
                            // result as ||.
                            if (squarechargerphase == 1 | squarechargerphase == 4)
                            {
                                arrow9_1.SetActive(true);
                                arrow9_2.SetActive(true);
                                hand9_1.SetActive(true);
                            }
                            {
                                int ctrs = trs.Length;
                                for (int j = 0; j < ctrs; j++)
                                {
                                    Renderer r = trs[j].GetComponent<Renderer>();
                                    if (r)
                                    {
                                        // h marks the current renderer as highlighted and is reset
                                        // for each renderer.
                                        int h = 0;
                                        if (squarechargerphase == 1 || squarechargerphase == 4)
                                        {
                                            if (trs[j].name == "squareclamp1")
                                            {
                                                h = 1;
                                                // The array is reused when it already has two slots,
                                                // so finding squareclamp2 on a later renderer does
                                                // not discard squareclamp1 stored earlier in the
                                                // same walk. A different size left by another guide
                                                // or step forces a new array.
                                                if (highlights == null || highlights.Length != 2)
                                                {
                                                    highlights = new GameObject[2];
                                                }
                                                highlights[0] = trs[j].gameObject;
                                                if (materialpos == null || materialpos.Length != 2)
                                                {
                                                    materialpos = new int[2];
                                                }
                                                // i has not yet advanced over this renderer, so at
                                                // this point it is the savemats index of the
                                                // renderer's first material.
                                                materialpos[0] = i;
                                            }
                                            if (trs[j].name == "squareclamp2")
                                            {
                                                h = 1;
                                                if (highlights == null || highlights.Length != 2)
                                                {
                                                    highlights = new GameObject[2];
                                                }
                                                highlights[1] = trs[j].gameObject;
                                                if (materialpos == null || materialpos.Length != 2)
                                                {
                                                    materialpos = new int[2];
                                                }
                                                materialpos[1] = i;
                                            }
                                        }
                                        // Shown again, as a blink or real mode in an earlier step
                                        // may have hidden it. Real mode hides it again below
                                        // unless it is highlighted.
                                        r.enabled = true;
                                        // Each material has four possible outcomes. Highlighted in
                                        // demo mode, it turns opaque green. Highlighted in real
                                        // mode, it keeps its colour. Not highlighted in demo mode,
                                        // it gets its saved colour back. Not highlighted in real
                                        // mode, its whole renderer is hidden. Real mode therefore
                                        // shows only the highlighted parts.
                                        int cmats = r.materials.Length;
                                        for (int s = 0; s < cmats; s++)
                                        {
                                            if (h == 1)
                                            {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], new Color(0, 1, 0, 1));
                                                }
                                            } else {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], savemats[i]);
                                                } else
                                                {
                                                    r.enabled = false;
                                                }
                                            }
                                            // i advances for every material, highlighted or not,
                                            // which keeps it in step with savemats.
                                            i++;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    break;

                case 11: //packcharger
                    switch (packchargerphase) {
                        case 1: // highlight pack
                        case 2: // highlight side & flap
                            // Both pack steps show handB_1 and record the part named "pack"; only
                            // the arrow changes between them.
                            handB_1.SetActive(true);
                            if (packchargerphase == 1)
                            {
                                arrowB_1.SetActive(true);
                            }
                            if (packchargerphase == 2)
                            {
                                arrowB_2.SetActive(true);
                            }
                            {
                                int ctrs = trs.Length;
                                for (int j = 0; j < ctrs; j++)
                                {
                                    Renderer r = trs[j].GetComponent<Renderer>();
                                    if (r)
                                    {
                                        int h = 0;
                                        if (packchargerphase == 1 || packchargerphase == 2)
                                        {
                                            if (trs[j].name == "pack")
                                            {
                                                h = 1;
                                                if (highlights == null || highlights.Length != 1)
                                                {
                                                    highlights = new GameObject[1];
                                                }
                                                highlights[0] = trs[j].gameObject;
                                                if (materialpos == null || materialpos.Length != 1)
                                                {
                                                    materialpos = new int[1];
                                                }
                                                materialpos[0] = i;
                                            }
                                        }
                                        r.enabled = true;
                                        int cmats = r.materials.Length;
                                        for (int s = 0; s < cmats; s++)
                                        {
                                            if (h == 1)
                                            {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], new Color(0, 1, 0, 1));
                                                }
                                            }
                                            else
                                            {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], savemats[i]);
                                                }
                                                else
                                                {
                                                    r.enabled = false;
                                                }
                                            }
                                            i++;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    break;

                case 12: //whitecharger
                    switch (whitechargerphase) {
                        case 1: // highlight white bar
                        case 2: // highlight face
                            // Both white steps show handC_1 and record the part named "white";
                            // only the arrow changes between them.
                            handC_1.SetActive(true);
                            if (whitechargerphase == 1)
                            {
                                arrowC_1.SetActive(true);
                            }
                            if (whitechargerphase == 2)
                            {
                                arrowC_2.SetActive(true);
                            }
                            {
                                int ctrs = trs.Length;
                                for (int j = 0; j < ctrs; j++)
                                {
                                    Renderer r = trs[j].GetComponent<Renderer>();
                                    if (r)
                                    {
                                        int h = 0;
                                        if (whitechargerphase == 1 || whitechargerphase == 2)
                                        {
                                            if (trs[j].name == "white")
                                            {
                                                h = 1;
                                                if (highlights == null || highlights.Length != 1)
                                                {
                                                    highlights = new GameObject[1];
                                                }
                                                highlights[0] = trs[j].gameObject;
                                                if (materialpos == null || materialpos.Length != 1)
                                                {
                                                    materialpos = new int[1];
                                                }
                                                materialpos[0] = i;
                                            }
                                        }
                                        r.enabled = true;
                                        int cmats = r.materials.Length;
                                        for (int s = 0; s < cmats; s++)
                                        {
                                            if (h == 1)
                                            {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], new Color(0, 1, 0, 1));
                                                }
                                            }
                                            else
                                            {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], savemats[i]);
                                                }
                                                else
                                                {
                                                    r.enabled = false;
                                                }
                                            }
                                            i++;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    break;

                case 10: //roundcharger
                    switch (roundchargerphase) {
                        case 1: // highlight round clamps
                        case 2: // highlight top left knob
                        case 3: // highlight top right knob
                        case 4: // highlight grip nut
                            // Same as the square guide with roundclamp1 and roundclamp2: the
                            // clamps are recorded and shown green in steps 1 and 4, and steps 2
                            // and 3 show a single arrow.
                            if (roundchargerphase == 2)
                            {
                                arrowA_3.SetActive(true);
                            }
                            if (roundchargerphase == 3)
                            {
                                arrowA_4.SetActive(true);
                            }
                            if (roundchargerphase == 1 | roundchargerphase == 4)
                            {
                                arrowA_1.SetActive(true);
                                arrowA_2.SetActive(true);
                                handA_1.SetActive(true);
                            }
                            {
                                int ctrs = trs.Length;
                                for (int j = 0; j < ctrs; j++)
                                {
                                    Renderer r = trs[j].GetComponent<Renderer>();
                                    if (r)
                                    {
                                        int h = 0;
                                        if (roundchargerphase == 1 || roundchargerphase == 4)
                                        {
                                            if (trs[j].name == "roundclamp1")
                                            {
                                                h = 1;
                                                if (highlights == null || highlights.Length != 2)
                                                {
                                                    highlights = new GameObject[2];
                                                }
                                                highlights[0] = trs[j].gameObject;
                                                if (materialpos == null || materialpos.Length != 2)
                                                {
                                                    materialpos = new int[2];
                                                }
                                                materialpos[0] = i;
                                            }
                                            if (trs[j].name == "roundclamp2")
                                            {
                                                h = 1;
                                                if (highlights == null || highlights.Length != 2)
                                                {
                                                    highlights = new GameObject[2];
                                                }
                                                highlights[1] = trs[j].gameObject;
                                                if (materialpos == null || materialpos.Length != 2)
                                                {
                                                    materialpos = new int[2];
                                                }
                                                materialpos[1] = i;
                                            }
                                        }
                                        r.enabled = true;
                                        int cmats = r.materials.Length;
                                        for (int s = 0; s < cmats; s++)
                                        {
                                            if (h == 1)
                                            {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], new Color(0, 1, 0, 1));
                                                }
                                            } else {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], savemats[i]);
                                                } else
                                                {
                                                    r.enabled = false;
                                                }
                                            }
                                            i++;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    break;

                case 8: // bluepalletrcharger
                    switch (bluepalletchargerphase) {
                        case 1: // arrow setting
                        case 2: // highlight contact
                        case 3: // highlight contact
                        case 4: // arrow setting
                            // Steps 2 and 3 record bluepalletrcharger. Steps 1 and 4 record
                            // nothing, so highlights keeps whatever an earlier step stored;
                            // AnimateSif's steps 1 and 4 only turn the hand and do not read it.
                            if (bluepalletchargerphase == 2)
                            {
                                arrow8_2.SetActive(true);
                            }
                            if (bluepalletchargerphase == 3)
                            {
                                arrow8_3.SetActive(true);
                            }
                            if (bluepalletchargerphase == 1 | bluepalletchargerphase == 4)
                            {
                                arrow8_1.SetActive(true);
                                hand8_1.SetActive(true);
                            }
                            {
                                int ctrs = trs.Length;
                                for (int j = 0; j < ctrs; j++)
                                {
                                    Renderer r = trs[j].GetComponent<Renderer>();
                                    if (r)
                                    {
                                        int h = 0;
                                        if (bluepalletchargerphase == 2 || bluepalletchargerphase == 3)
                                        {
                                            if (trs[j].name == "bluepalletrcharger")
                                            {
                                                h = 1;
                                                // A fresh one-slot array each time, since only this
                                                // one part is recorded in the step.
                                                highlights = new GameObject[1];
                                                highlights[0] = trs[j].gameObject;
                                                materialpos = new int[1];
                                                materialpos[0] = i;
                                                // Puts the highlighted part at its parent's origin
                                                // whenever steps 2 or 3 are built.
                                                trs[j].gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                                            }
                                        }
                                        r.enabled = true;
                                        int cmats = r.materials.Length;
                                        for (int s = 0; s < cmats; s++)
                                        {
                                            if (h == 1)
                                            {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], new Color(0, 1, 0, 1));
                                                }
                                            }
                                            else
                                            {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], savemats[i]);
                                                }
                                                else
                                                {
                                                    r.enabled = false;
                                                }
                                            }
                                            i++;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    break;

                case 7: // canistercharger
                    switch (canisterchargerphase) {
                        case 1: // arrow setting
                        case 2: // highlight contact
                        case 3: // highlight tank filling
                        case 4: // arrow setting
                            // Steps 2 and 3 record the canistercharger body in one slot and move
                            // it to its local origin. Steps 1 and 4 record nut1 and nut3 in two
                            // slots, which AnimateSif blinks together.
                            if (canisterchargerphase == 2)
                            {
                                arrow7_3.SetActive(true);
                            }
                            if (canisterchargerphase == 3)
                            {
                                arrow7_4.SetActive(true);
                            }
                            if (canisterchargerphase == 1 | canisterchargerphase == 4)
                            {
                                arrow7_1.SetActive(true);
                                arrow7_2.SetActive(true);
                                hand7_1.SetActive(true);
                            }
                            {
                                int ctrs = trs.Length;
                                for (int j = 0; j < ctrs; j++)
                                {
                                    Renderer r = trs[j].GetComponent<Renderer>();
                                    if (r)
                                    {
                                        int h = 0;
                                        if (canisterchargerphase == 2 || canisterchargerphase == 3)
                                        {
                                            if (trs[j].name == "canistercharger")
                                            {
                                                h = 1;
                                                highlights = new GameObject[1];
                                                highlights[0] = trs[j].gameObject;
                                                materialpos = new int[1];
                                                materialpos[0] = i;
                                                trs[j].gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                                            }
                                        }
                                        if (canisterchargerphase == 1 || canisterchargerphase == 4)
                                        {
                                            if (trs[j].name == "nut1")
                                            {
                                                h = 1;
                                                // The two-slot array is reused when it already fits,
                                                // so nut1 and nut3, found on different renderers of
                                                // one walk, both stay stored.
                                                if (highlights == null || highlights.Length != 2)
                                                {
                                                    highlights = new GameObject[2];
                                                }
                                                highlights[0] = trs[j].gameObject;
                                                if (materialpos == null || materialpos.Length != 2)
                                                {
                                                    materialpos = new int[2];
                                                }
                                                materialpos[0] = i;
                                            }
                                            if (trs[j].name == "nut3")
                                            {
                                                h = 1;
                                                if (highlights == null || highlights.Length != 2)
                                                {
                                                    highlights = new GameObject[2];
                                                }
                                                highlights[1] = trs[j].gameObject;
                                                if (materialpos == null || materialpos.Length != 2)
                                                {
                                                    materialpos = new int[2];
                                                }
                                                materialpos[1] = i;
                                            }
                                        }
                                        r.enabled = true;
                                        int cmats = r.materials.Length;
                                        for (int s = 0; s < cmats; s++)
                                        {
                                            if (h == 1)
                                            {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], new Color(0, 1, 0, 1));
                                                }
                                            } else {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], savemats[i]);
                                                } else
                                                {
                                                    r.enabled = false;
                                                }
                                            }
                                            i++;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    break;

                case 13: //recycle EcoPack
                    switch (recyphase) {
                        case 1: // highlight EcoPack
                        case 2: // highlight Wunderpelle
                        case 3: // show interaction with Wunderpelle
                        case 4: // highlight Blister
                        case 5: // show interaction with Blister
                        case 6: // highlight Small Circle Air Cleaning
                        case 7: // show interaction with Small Circle Air Cleaning
                        case 8: // highlight Small Lever Air Cleaning
                        case 9: // show interaction with Small Lever Air Cleaning
                        case 10: // highlight Small Circle Air Cleaning
                        case 11: // show interaction with Small Circle Air Cleaning
                        case 12: // highlight Round Lever Air Cleaning
                        case 13: // show interaction with Round Lever Air Cleaning
                        case 14: // highlight Round Circle Air Cleaning
                        case 15: // show interaction with Round Circle Air Cleaning
                            // The odd steps show arrowre1 to arrowre7 in turn; for example, step 7
                            // shows arrowre3.
                            if (recyphase == 3)
                            {
                                arrowre1.SetActive(true);
                            }
                            if (recyphase == 5)
                            {
                                arrowre2.SetActive(true);
                            }
                            if (recyphase == 7)
                            {
                                arrowre3.SetActive(true);
                            }
                            if (recyphase == 9)
                            {
                                arrowre4.SetActive(true);
                            }
                            if (recyphase == 11)
                            {
                                arrowre5.SetActive(true);
                            }
                            if (recyphase == 13)
                            {
                                arrowre6.SetActive(true);
                            }
                            if (recyphase == 15)
                            {
                                arrowre7.SetActive(true);
                            }
                            {
                                int ctrs = trs.Length;
                                for (int j = 0; j < ctrs; j++)
                                {
                                    Renderer r = trs[j].GetComponent<Renderer>();
                                    if (r)
                                    {
                                        // No renderer under sif413sub is marked here, so h stays
                                        // 0. Demo mode shows the machine model in its saved
                                        // colours and real mode hides all of it, while AnimateSif
                                        // highlights parts of the pack model.
                                        int h = 0;
                                        r.enabled = true;
                                        int cmats = r.materials.Length;
                                        for (int s = 0; s < cmats; s++)
                                        {
                                            if (h == 1)
                                            {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], new Color(0, 1, 0, 1));
                                                }
                                            }
                                            else
                                            {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], savemats[i]);
                                                }
                                                else
                                                {
                                                    r.enabled = false;
                                                }
                                            }
                                            i++;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    break;

                case 3: //ecyclemenu
                    switch (ecyclephase) {
                        case 1: // press e stop
                        case 2: // turn e stop
                        case 3: // start e stop
                        case 4: // HMI active alarm
                        case 5: // safety
                        case 6: // HMI reset
                            if (ecyclephase == 1)
                            {
                                arrow1_1.SetActive(true);
                                hand1_1.SetActive(true);
                            }
                            if (ecyclephase == 2)
                            {
                                arrow1_1.SetActive(true);
                                hand1_2.SetActive(true);
                            }
                            if (ecyclephase == 3)
                            {
                                arrow1_2.SetActive(true);
                                hand1_1.SetActive(true);
                            }
                            if (ecyclephase == 4)
                            {
                                arrow1_3.SetActive(true);
                                hand1_3.SetActive(true);
                            }
                            if (ecyclephase == 5)
                            {
                                safety.SetActive(true);
                            }
                            if (ecyclephase == 6)
                            {
                                arrow1_4.SetActive(true);
                                hand1_4.SetActive(true);
                            }
                            {
                                int ctrs = trs.Length;
                                for (int j = 0; j < ctrs; j++)
                                {
                                    Renderer r = trs[j].GetComponent<Renderer>();
                                    if (r)
                                    {
                                        int h = 0;
                                        // The emergency part is recorded in steps 1 to 3. Step 1
                                        // puts it at its local origin, and steps 2 and 3 move it
                                        // 0.01 along local Y. Later steps do not move it back, so
                                        // it keeps that position until step 1 is built again.
                                        if (ecyclephase == 1 && trs[j].name == "emergency")
                                        {
                                            h = 1;
                                            highlights = new GameObject[1];
                                            highlights[0] = trs[j].gameObject;
                                            materialpos = new int[1];
                                            materialpos[0] = i;
                                            trs[j].gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                                        }
                                        if (ecyclephase == 2 && trs[j].name == "emergency")
                                        {
                                            h = 1;
                                            highlights = new GameObject[1];
                                            highlights[0] = trs[j].gameObject;
                                            materialpos = new int[1];
                                            materialpos[0] = i;
                                            trs[j].gameObject.transform.localPosition = new Vector3(0f, 0.01f, 0f);
                                        }
                                        if (ecyclephase == 3 && trs[j].name == "emergency")
                                        {
                                            h = 1;
                                            highlights = new GameObject[1];
                                            highlights[0] = trs[j].gameObject;
                                            materialpos = new int[1];
                                            materialpos[0] = i;
                                            trs[j].gameObject.transform.localPosition = new Vector3(0f, 0.01f, 0f);
                                        }
                                        if (ecyclephase == 4 && trs[j].name == "hmialarm")
                                        {
                                            h = 1;
                                            highlights = new GameObject[1];
                                            highlights[0] = trs[j].gameObject;
                                            materialpos = new int[1];
                                            materialpos[0] = i;
                                        }
                                        // Step 5 has no part to highlight, and highlights is set
                                        // to null for each renderer visited.
                                        if (ecyclephase == 5)
                                        {
                                            highlights = null;
                                        }
                                        if (ecyclephase == 6 && trs[j].name == "hmireset")
                                        {
                                            h = 1;
                                            highlights = new GameObject[1];
                                            highlights[0] = trs[j].gameObject;
                                            materialpos = new int[1];
                                            materialpos[0] = i;
                                        }
                                        r.enabled = true;
                                        int cmats = r.materials.Length;
                                        for (int s = 0; s < cmats; s++)
                                        {
                                            if (h == 1)
                                            {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], new Color(0, 1, 0, 1));
                                                }
                                            }
                                            else
                                            {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], savemats[i]);
                                                }
                                                else
                                                {
                                                    r.enabled = false;
                                                }
                                            }
                                            i++;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    break;

                case 2: // quickstartmenu
                    switch (quickstartphase) {
                        case 1: // highlight power switch
                        case 2: // highlight brushmount screws
                        case 3: // highlight vibrator motor block
                        case 4: // highlight 3 tanks
                        case 5: // highlight vibrator
                        case 6: // highlight HMI start
                        case 7: // highlight HMI Process
                        case 8: // highlight HMI stop
                            // Steps 1 to 8 each show their own arrow and hand, with three arrows
                            // in step 4. Every step records one named part, except step 4, which
                            // records the three tanks in slots 0 to 2, and step 5, which records
                            // none.
                            if (quickstartphase == 1)
                            {
                                arrow1.SetActive(true);
                                hand1.SetActive(true);
                            }
                            if (quickstartphase == 2)
                            {
                                arrow2.SetActive(true);
                                hand2.SetActive(true);
                            }
                            if (quickstartphase == 3)
                            {
                                arrow3.SetActive(true);
                                hand3.SetActive(true);
                            }
                            if (quickstartphase == 4)
                            {
                                arrow41.SetActive(true);
                                arrow42.SetActive(true);
                                arrow43.SetActive(true);
                                hand4.SetActive(true);
                            }
                            if (quickstartphase == 5)
                            {
                                arrow5.SetActive(true);
                                hand5.SetActive(true);
                            }
                            if (quickstartphase == 6)
                            {
                                arrow6.SetActive(true);
                                hand6.SetActive(true);
                            }
                            if (quickstartphase == 7)
                            {
                                arrow7.SetActive(true);
                                hand7.SetActive(true);
                            }
                            if (quickstartphase == 8)
                            {
                                arrow8.SetActive(true);
                                hand8.SetActive(true);
                            }
                            {
                                int ctrs = trs.Length;
                                for (int j = 0; j < ctrs; j++)
                                {
                                    Renderer r = trs[j].GetComponent<Renderer>();
                                    if (r)
                                    {
                                        int h = 0;
                                        if (quickstartphase == 1 && trs[j].name == "powerswitch")
                                        {
                                            h = 1;
                                            highlights = new GameObject[1];
                                            highlights[0] = trs[j].gameObject;
                                            materialpos = new int[1];
                                            materialpos[0] = i;
                                        }
                                        if (quickstartphase == 2 && trs[j].name == "brplc")
                                        {
                                            h = 1;
                                            highlights = new GameObject[1];
                                            highlights[0] = trs[j].gameObject;
                                            materialpos = new int[1];
                                            materialpos[0] = i;
                                        }
                                        if (quickstartphase == 3 && trs[j].name == "vibrator")
                                        {
                                            h = 1;
                                            highlights = new GameObject[1];
                                            highlights[0] = trs[j].gameObject;
                                            materialpos = new int[1];
                                            materialpos[0] = i;
                                        }
                                        if (quickstartphase == 4)
                                        {
                                            if (trs[j].name == "tankr")
                                            {
                                                h = 1;
                                                // As with the clamp pairs, the three-slot array is
                                                // reused so the three tanks, found on different
                                                // renderers of one walk, all stay stored.
                                                if (highlights == null || highlights.Length != 3)
                                                {
                                                    highlights = new GameObject[3];
                                                }
                                                highlights[0] = trs[j].gameObject;
                                                if (materialpos == null || materialpos.Length != 3)
                                                {
                                                    materialpos = new int[3];
                                                }
                                                materialpos[0] = i;
                                            }
                                            if (trs[j].name == "tankb")
                                            {
                                                h = 1;
                                                if (highlights == null || highlights.Length != 3)
                                                {
                                                    highlights = new GameObject[3];
                                                }
                                                highlights[1] = trs[j].gameObject;
                                                if (materialpos == null || materialpos.Length != 3)
                                                {
                                                    materialpos = new int[3];
                                                }
                                                materialpos[1] = i;
                                            }
                                            if (trs[j].name == "tanky")
                                            {
                                                h = 1;
                                                if (highlights == null || highlights.Length != 3)
                                                {
                                                    highlights = new GameObject[3];
                                                }
                                                highlights[2] = trs[j].gameObject;
                                                if (materialpos == null || materialpos.Length != 3)
                                                {
                                                    materialpos = new int[3];
                                                }
                                                materialpos[2] = i;
                                            }
                                        }
                                        if (quickstartphase == 6 && trs[j].name == "hmistart")
                                        {
                                            h = 1;
                                            highlights = new GameObject[1];
                                            highlights[0] = trs[j].gameObject;
                                            materialpos = new int[1];
                                            materialpos[0] = i;
                                        }
                                        if (quickstartphase == 7 && trs[j].name == "process")
                                        {
                                            h = 1;
                                            highlights = new GameObject[1];
                                            highlights[0] = trs[j].gameObject;
                                            materialpos = new int[1];
                                            materialpos[0] = i;
                                        }
                                        if (quickstartphase == 8 && trs[j].name == "hmistop")
                                        {
                                            h = 1;
                                            highlights = new GameObject[1];
                                            highlights[0] = trs[j].gameObject;
                                            materialpos = new int[1];
                                            materialpos[0] = i;
                                        }
                                        r.enabled = true;
                                        int cmats = r.materials.Length;
                                        for (int s = 0; s < cmats; s++)
                                        {
                                            if (h == 1)
                                            {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], new Color(0, 1, 0, 1));
                                                }
                                            }
                                            else
                                            {
                                                if (demomode.isOn)
                                                {
                                                    applymatcol(r.materials[s], savemats[i]);
                                                }
                                                else
                                                {
                                                    r.enabled = false;
                                                }
                                            }
                                            i++;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    break;
            }
        }
    }

    public void OnClickCanisterchargerBackward() {
        // Steps back one phase when above 1 and does nothing on the first step. Colours are
        // restored before the counter changes so UpdateSif starts from the saved colours.
        if (canisterchargerphase > 1) {
            RestoreSifMats();
            canisterchargerphase--;
            UpdateSif();
        }
    }
    public void OnClickBluepalletchargerBackward()
    {
        if (bluepalletchargerphase > 1)
        {
            RestoreSifMats();
            bluepalletchargerphase--;
            UpdateSif();
        }
    }

    public void OnClickSquarechargerBackward() {
        if (squarechargerphase > 1) {
            RestoreSifMats();
            squarechargerphase--;
            UpdateSif();
        }
    }

    public void OnClickRoundchargerBackward() {
        if (roundchargerphase > 1) {
            RestoreSifMats();
            roundchargerphase--;
            UpdateSif();
        }
    }

    public void OnClickPackchargerBackward() {
        if (packchargerphase > 1) {
            RestoreSifMats();
            packchargerphase--;
            UpdateSif();
        }
    }

    public void OnClickWhitechargerBackward() {
        if (whitechargerphase > 1) {
            RestoreSifMats();
            whitechargerphase--;
            UpdateSif();
        }
    }

    public void OnClickCanisterchargerForward() {
        // Steps forward while below 4, the same total shown as "/4" in the label.
        if (canisterchargerphase < 4) {
            RestoreSifMats();
            canisterchargerphase++;
            UpdateSif();
        }
    }
    public void OnClickSquarechargerForward() {
        if (squarechargerphase < 4) {
            RestoreSifMats();
            squarechargerphase++;
            UpdateSif();
        }
    }

    public void OnClickRoundchargerForward() {
        if (roundchargerphase < 4) {
            RestoreSifMats();
            roundchargerphase++;
            UpdateSif();
        }
    }
    public void OnClickPackchargerForward() {
        // The pack and white guides have 2 steps, so their forward handlers stop at 2.
        if (packchargerphase < 2) {
            RestoreSifMats();
            packchargerphase++;
            UpdateSif();
        }
    }

    public void OnClickWhitechargerForward() {
        if (whitechargerphase < 2) {
            RestoreSifMats();
            whitechargerphase++;
            UpdateSif();
        }
    }

    public void OnClickBluepalletchargerForward()
    {
        if (bluepalletchargerphase < 4)
        {
            RestoreSifMats();
            bluepalletchargerphase++;
            UpdateSif();
        }
    }

    public void OnClickQSForward() {
        // Shared forward handler for the three menu guides, chosen by nav: 2 caps at 8, 3 at 6 and
        // 13 at 15. On any other nav it does nothing.
        if (nav == 2) {
            if (quickstartphase < 8) {
                RestoreSifMats();
                quickstartphase++;
                UpdateSif();
            }
        }
        if (nav == 3) { // ecycle menu
            if (ecyclephase < 6) {
                RestoreSifMats();
                ecyclephase++;
                UpdateSif();
            }
        }
        if (nav == 13) { // recycle menu
            if (recyphase < 15) {
                RestoreSifMats();
                recyphase++;
                UpdateSif();
            }
        }
    }

    public void OnClickQSBackward() {
        // Shared backward handler for the same three guides. Each stops at step 1, and any other
        // nav does nothing.
        if (nav == 2) {
            if (quickstartphase > 1) {
                RestoreSifMats();
                quickstartphase--;
                UpdateSif();
            }
        }
        if (nav == 3) { // ecycle menu
            if (ecyclephase > 1) {
                RestoreSifMats();
                ecyclephase--;
                UpdateSif();
            }
        }
        if (nav == 13) { // recycle menu
            if (recyphase > 1) {
                RestoreSifMats();
                recyphase--;
                UpdateSif();
            }
        }
    }

    public void OnClickCheckArcore() {
        // Hands a fixed web address to Application.OpenURL, which opens it outside the app.
        Application.OpenURL("https://developers.google.com/ar/discover/supported-devices");
    }
}
