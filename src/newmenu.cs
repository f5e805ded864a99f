/*
 * Runs a step-by-step visual guide for a machine, driven by a Vuforia object tracker and a set of
 * menu panels. Start collects every descendant of sif413, resolves each entry of steps from its
 * tag strings into scene objects, hides the overlay objects and makes the sif413 materials half
 * transparent. The menu button handlers call setsteps to choose a procedure, and stepforward and
 * stepbackward move through it; all three go through refreshsteps, which hides the previous step's
 * objects and shows the current one's. A step is found by counting, from 1, the entries of steps
 * whose mod equals curmode. Update uses the same count every frame to rotate the current step's
 * object and, every 500 ms, to blink or animate it, and it also watches for the end of product
 * recognition. setlanguage rewrites on-screen text by matching exact strings from transls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Vuforia;

/// <summary>
/// The handlers below call SetActive or set text on the public panel, text and button fields
/// without null checks, so each one they use must be assigned in the scene.
/// </summary>
public class newmenu : MonoBehaviour {

    /// <summary>
    /// Holds one UI label in every language. setlanguage picks the field by language index: 0 txt,
    /// 1 txt_s, 2 txt_f, 3 txt_cn, 4 txt_gr.
    /// </summary>
    public struct transl { public string txt, txt_f, txt_s, txt_cn, txt_gr; };

    /// <summary>
    /// setlanguage changes a Text only when its whole current string equals the active language's
    /// entry in a row, so a label with any other wording is left alone. Rows where two languages
    /// share a string, such as "Packs", map that text to itself.
    /// </summary>
    public transl[] transls = {
        new transl { txt = "Recognize product", txt_f = "Reconnaître le système", txt_s = "Identificar producto", txt_cn = "辨认产品", txt_gr = "Scannen" },
        new transl { txt = "Language", txt_f = "Langue", txt_s = "Idioma", txt_cn = "语言", txt_gr = "Sprache" },
        new transl { txt = "Exit", txt_f = "Quitter", txt_s = "Salir", txt_cn = "离开", txt_gr = "Beenden" },
        new transl { txt = "Quick start", txt_f = "Démarrage rapide", txt_s = "Inicio rápido", txt_cn = "快速开始", txt_gr = "Schnellstart" },
        new transl { txt = "Emergency stop", txt_f = "Arrêt d'urgence", txt_s = "Parada de emergencia", txt_cn = "紧急停止", txt_gr = "Notaus" },
        new transl { txt = "Change charger", txt_f = "Changer chargeur", txt_s = "Cambiar cargadores", txt_cn = "更换充电器", txt_gr = "Zuführung wechseln" },
        new transl { txt = "Recycling", txt_f = "Recycler", txt_s = "Reciclaje", txt_cn = "循环", txt_gr = "Recycling" },
        new transl { txt = "Home", txt_f = "Menu principal", txt_s = "Inicio", txt_cn = "主页面", txt_gr = "Grundstellung" },
        new transl { txt = "Running mode", txt_f = "Mode Run", txt_s = "Modo arranque", txt_cn = "运行模式", txt_gr = "Betriebsmodus" },
        new transl { txt = "Stop mode", txt_f = "Mode Stop", txt_s = "Modo parada", txt_cn = "暂停模式", txt_gr = "Stopp" },
        new transl { txt = "Reset mode", txt_f = "Mode Raz", txt_s = "Modo reinicio", txt_cn = "重置模式", txt_gr = "Zurücksetzen" },
        new transl { txt = "Blue pallets", txt_f = "Palettes bleues", txt_s = "Pallets azules", txt_cn = "蓝色托盘", txt_gr = "Blaue Paletten" },
        new transl { txt = "Canisters", txt_f = "Boîtes", txt_s = "Botes", txt_cn = "罐", txt_gr = "Behälter" },
        new transl { txt = "Covers", txt_f = "Couvercles", txt_s = "Tapas", txt_cn = "盖", txt_gr = "Deckel" },
        new transl { txt = "Packs", txt_f = "Packs", txt_s = "Packs", txt_cn = "包裹", txt_gr = "Packungen" },
        new transl { txt = "White pallets", txt_f = "Palettes blanches", txt_s = "Pallets blancos", txt_cn = "白色托盘", txt_gr = "Weiße Paletten" },
        new transl { txt = "Pallet of packs", txt_f = "Pallete de packs", txt_s = "Pallet de packs", txt_cn = "包裹托盘", txt_gr = "Palette mit Packungen" },
        new transl { txt = "Pack of canisters", txt_f = "Pack de boîtes", txt_s = "Pack de botes", txt_cn = "罐子包裹", txt_gr = "Packung mit Behältern" },
        new transl { txt = "Pallet with canisters", txt_f = "Pallete avec boîtes", txt_s = "Pallet con botes", txt_cn = "罐子托盘", txt_gr = "Balette mit Behältern" }
    };

    /// <summary>
    /// Activated and walked recursively in Start; its descendants get half-transparent materials
    /// there, and hideallsif413 can switch off their renderers.
    /// </summary>
    public GameObject sif413;
    /// <summary>
    /// Filled once by getchildren in Start, in depth-first order, with every descendant of sif413
    /// but not sif413 itself.
    /// </summary>
    List<GameObject> sif413childs = new List<GameObject>();
    /// <summary>
    /// Only demomode.isOn is read here. When it is on, the sif413 renderers are never hidden.
    /// </summary>
    public main main;
    public GameObject VMParent;
    public GameObject menulevel0;
    public GameObject menulevel0_0;
    public GameObject menulevel1;
    public GameObject menulevel1_0;
    public GameObject menulevel1_1;
    public GameObject menulevel1_2;
    public GameObject backmenu;
    public GameObject pleasescantargettext;
    public GameObject topbar;
    public GameObject productname;
    /// <summary>
    /// waitmarkdetection is 1 from recognizeproductmenubutton until Update sees the scan prompt
    /// close, or until back or main menu cancels the scan. markdetected is 1 from then until
    /// homemenubutton; mainmenubutton uses it to decide whether to toggle menulevel1 or menulevel0.
    /// </summary>
    int waitmarkdetection, markdetected, tick;
    GameObject[] arrows;
    GameObject[] hands;
    /// <summary>
    /// _tick is the TickCount in ms of the last blink toggle. blink flips between 0 and 1 and
    /// drives both the highlight visibility and the animator trigger.
    /// </summary>
    int _tick,blink;

    public GameObject bottombar;
    public Text stepinfos;
    public Text infos;
    public GameObject stepbackwardbutton;
    public GameObject stepforwardbutton;
    public GameObject emergency;
    /// <summary>
    /// Objects of the step now on screen. refreshsteps sets them, and hideforsteps deactivates them
    /// before the next step is shown. The curnhl objects are the plain objects behind the hl tags;
    /// they are reactivated on each refresh so that blinking cannot leave one hidden.
    /// </summary>
    GameObject curnhl, curhl, curvm, curvh, curar;
    GameObject curnhl2, curhl2, curvm2, curvh2, curar2;
    GameObject curnhl3, curhl3, curvm3, curvh3, curar3;
    GameObject curnhl4, curhl4, curvm4, curvh4, curar4;
    /// <summary>
    /// curstep is the 1-based position among the entries whose mod equals curmode, and maxstep is
    /// how many there are. Both stay 0 until the first setsteps call, so before that the step
    /// buttons return at once.
    /// </summary>
    uint curstep;
    uint maxstep;
    /// <summary>
    /// The mod string of the active procedure. It is null before the first selection and after
    /// homemenubutton, so no entry of steps matches it.
    /// </summary>
    string curmode;
    /// <summary>
    /// Index of the displayed language (see transl). It starts at 0, so the UI must first show the
    /// txt strings for setlanguage to find them.
    /// </summary>
    int language;

    /// <summary>
    /// Set to 0 by Update once the tracker has been stopped, so that stop happens only once.
    /// </summary>
    int disabletrackerfirsttime = 1;

    /// <summary>
    /// One instruction of a procedure. Its string fields are tag names chosen in the steps table,
    /// and Start turns them into the GameObject fields.
    /// </summary>
    public struct step {
        public string mod, inf, inf_f, inf_s, inf_cn, inf_gr;
        /// <summary>
        /// Each hl string names two tags: the plain tag finds the onhl object and the tag plus "hl"
        /// finds the ohl highlight. For example, hl="switch" looks up "switch" and "switchhl".
        /// </summary>
        public string hl,hl2,hl3,hl4;
        /// <summary>
        /// These are never given in the steps initializer; Start fills them from the tag strings,
        /// and they stay null when a tag string is absent or no active object carries it.
        /// </summary>
        public GameObject ohl,onhl,ovm,ovh,oar;
        public GameObject ohl2, onhl2, ovm2, ovh2, oar2;
        public GameObject ohl3, onhl3; public GameObject ohl4, onhl4;
        public GameObject ovm3, ovh3, oar3;
        public GameObject ovm4, ovh4, oar4;
        /// <summary>
        /// Each is resolved with its own suffix: vm="runplc" becomes tag "runplcvm", vh="switch"
        /// becomes "switchvh", and ar="hmistart" becomes "hmistartar".
        /// </summary>
        public string vm,vh,ar;
        public string vm2, vh2, ar2;
        public string vm3, vh3, ar3;
        /// <summary>
        /// When blk is true, Update shows and hides the step's onhl objects every 500 ms while it
        /// is the current step.
        /// </summary>
        public bool num, blk;
        /// <summary>
        /// ha is an Animator trigger fired on the first Animator under the step's vh object on
        /// every other blink, with "Idle" fired in between. ha2 equal to "rotatex-" makes Update
        /// turn that object every frame.
        /// </summary>
        public string ha, ha2;
    };

    /// <summary>
    /// Entries of one procedure are numbered by their order among entries with the same mod. That
    /// mod must equal the string the menu handler passes to setsteps, and the handler's max must
    /// equal the entry count. For example, the three "Quick Start#3" entries match
    /// resetmodemenubutton's setsteps(..., 1, 3).
    /// </summary>
    public step[] steps = {
        new step {mod= "Quick Start", inf_gr="AUF POSITION I SCHALTEN", inf_cn="调至I位置", inf="SWITCH TO POSITION I", inf_f="METTRE LE SELECTEUR EN POSITION 1", inf_s="PON EL SELECTOR EN LA POSICIÓN I", blk=true, hl="switch", vm="switch", vh="switch" },
        new step {mod= "Quick Start", inf_gr="SPS IM BETRIEBSMODUS", inf_cn="PLC运行模式", inf="PLC IN RUN MODE", inf_f="AUTOMATE EN MODE RUN", inf_s="EL PLC DEBE ESTAR EN MODO \"RUN\"", blk=true, hl="plc", vm="runplc" },
        new step {mod= "Quick Start", inf_gr="VIBRATIONSFÖRDERER MIT ROHMATERIAL", inf_cn="带有原材料的振动送料器", inf="VIBRATION FEEDER WITH RAW MATERIAL", inf_f="BOL VIBRANT AVEC MATIERE BRUTE", inf_s="VIBRADOR CON MATERIA PRIMA SOLIDA", hl="feeder", vm="feeder" },
        new step {mod= "Quick Start", inf_gr="FARBBEHÄLTER POSITIONIERT", inf_cn="颜料箱就位", inf="COLOUR CONTAINERS POSITIONED", inf_f="CONTENEURS DE COULEURS POSITIONNES", inf_s="CONTENEDORES DE COLOR EN POSICIÓN", hl="tank1", hl2="tank2",hl3="tank3", vm="tank" },
        new step {mod= "Quick Start", inf_gr="POTENTIOMETER AUF 50\u00A0%", inf_cn="电位器指数50%", inf="POTENCIOMETER AT 50%", inf_f="POTENTIOMETRE A 50%", inf_s="PON EL POTENCIOMETRO AL 50%", hl="potentiometer", vh="potentiometer", vm="potentiometer" },
        new step {mod= "Quick Start", inf_gr="START DRÜCKEN", inf_cn="按下启动", inf="PRESS ON START", inf_f="APPUYER SUR LE BOUTON \"START\"", inf_s="PULSA EL BOTÓN \"START\"", hl="hmistart", vm="hmistart",ar="hmistart", vh="hmistart" },
        new step {mod= "Quick Start#2", inf_gr="STOP DRÜCKEN", inf_cn="按下停止", inf="PRESS ON STOP", inf_f="APPUYER SUR LE BOUTON \"STOP\"", inf_s="PULSA EL BOTÓN \"STOP\"", hl="hmistop", vm="hmistop",ar="hmistop", vh="hmistop" },
        new step {mod= "Quick Start#3", inf_gr="ALARM-LEUCHTE AN", inf_cn="警示灯亮", inf="ALARM LIGHT ON", inf_f="VOYANT ALARME ALLUME", inf_s="LUZ DE ALARMA ENCENDIDA", hl="noball", vm="noball" },
        new step {mod= "Quick Start#3", inf_gr="RESET DRÜCKEN", inf_cn="按下重置", inf="PRESS ON RESET", inf_f="APPUYER SUR LE BOUTON \"RESET\"", inf_s="PULSA EL BOTÓN \"RESET\"", hl="hmireset", vm="hmireset",ar="hmireset", vh="hmireset" },
        new step {mod= "Quick Start#3", inf_gr="START DRÜCKEN", inf_cn="按下启动", inf="PRESS ON START", inf_f="APPUYER SUR LE BOUTON \"START\"", inf_s="PULSA EL BOTÓN \"START\"", hl="hmistart2", vm="hmistart2",ar="hmistart2", vh="hmistart2" },
        new step {mod= "Emergency", inf_gr="NOTFALLTASTE DRÜCKEN", inf_cn="按下紧急键", inf="PRESS ON EMERGENCY BUTTON", inf_f="APPUYER SUR L'ARRET D'URGENCE", inf_s="PULSA LA SETA DE EMERGENCIA", hl="ebutton", vm="ebutton",ar="ebutton", vh="ebutton" },
        new step {mod= "Emergency", inf_gr="SYSTEM ANGEHALTEN", inf_cn="系统停止", inf="SYSTEM STOPPED", inf_f="SYSTEME ARRETE", inf_s="EL SISTEMA ESTÁ PARADO" },
        new step {mod= "Emergency", inf_gr="NOTFALLTASTE LÖSEN", inf_cn="松开紧急键", inf="RELEASE EMERGENCY BUTTON", inf_f="RELACHER LE BOUTON D'ARRET D'URGENCE", inf_s="SUELTA LA SETA DE EMERGENCIA", hl="ebutton2", vm="ebutton2",ar="ebutton2", vh="ebutton2", ha="GrabStickUp", ha2="rotatex-" },
        new step {mod= "Emergency", inf_gr="ALARM-LEUCHTE BLINKT", inf_cn="警示灯闪烁", inf="ALARM LIGHT BLINKS", inf_f="LE VOYANT D'ALARME CLIGNOTE", inf_s="LUZ DE ALARMA PARPADEANDO", hl="alarm", vm="alarm",blk=true },
        new step {mod= "Emergency", inf_gr="ELEMENTE IN EINER SICHEREN POSITION ANRICHTEN", inf_cn="将元素放至安全位置", inf="PUT ELEMENTS IN A SAFETY POSITION", inf_f="METTRE LES ELEMENTS EN POSITION DE SECURITE", inf_s="PON TODOS LOS ELEMENTOS EN UNA POSICIÓN SEGURA" },
        new step {mod= "Emergency", inf_gr="RESET DRÜCKEN", inf_cn="按下重置", inf="PRESS ON RESET", inf_f="APPUYER SUR LE BOUTON \"RESET\"", inf_s="PULSA EL BOTÓN \"RESET\"", hl="hmireset2", vm="hmireset2",ar="hmireset2", vh="hmireset2" },
        new step {mod="Change Charger Canister", inf_gr="LADEEINHEIT MANUELL ABSCHRAUBEN", inf_cn="手动旋开螺丝", inf="UNSCREW MANUALLY", inf_f="DEVISSER MANUELLEMENT", inf_s="DESATORNILLA EL CARGADOR", hl="can1screw1", hl2="can1screw2",hl3="can2screw1", hl4="can2screw2", vh="canisunscrew",blk=true},
        new step {mod="Change Charger Canister", inf_gr="LADEEINHEIT ENTFERNEN (1 oder 2)", inf_cn="移除充电器（1或2）", inf="REMOVE CHARGER (1 or 2)", inf_f="ENLEVER LE CHARGEUR (1 ou 2)", inf_s="QUITA EL CARGADOR (1 o 2)", hl="canistercharger1", hl2="canistercharger2", ar="canistercharger", vm="number1or2"},
        new step {mod="Change Charger Canister", inf_gr="LEERE LADEEINHEIT EINFÜGEN", inf_cn="分配空余充电器", inf="ALLOCATE EMPTY CHARGER", inf_f="INSERER UN CHARGEUR VIDE", inf_s="INSERTA EL CARGADOR VACIO", vm="allocateecharger",ar="allocateecharger"},
        new step {mod="Change Charger Canister", inf_gr="LADEEINHEIT MANUELL ANSCHRAUBEN", inf_cn="手动拧上螺丝", inf="SCREW MANUALLY", inf_f="VISSER MANUELLEMENT", inf_s="ATORNILLA EL CARGADOR", hl="can1screw1", hl2="can1screw2",hl3="can2screw1", hl4="can2screw2", vh="canisunscrew",blk=true},
        new step {mod="Change Charger Covers", inf_gr="LADEEINHEIT MANUELL ABSCHRAUBEN", inf_cn="手动旋开螺丝", inf="UNSCREW MANUALLY", inf_f="DEVISSER MANUELLEMENT", inf_s="DESATORNILLA EL CARGADOR", hl="cover4screw1", hl2="cover4screw2",hl3="cover5screw1", hl4="cover5screw2", vh="coversunscrew",blk=true},
        new step {mod="Change Charger Covers", inf_gr="LADEEINHEIT ENTFERNEN (4 oder 5)", inf_cn="移除充电器（4或5）", inf="REMOVE CHARGER (4 or 5)", inf_f="ENLEVER LE CHARGEUR (4 ou 5)", inf_s="QUITA EL CARGADOR (4 o 5)", hl="covercharger1", hl2="covercharger2", ar="removecovers", vm="number4or5"},
        new step {mod="Change Charger Covers", inf_gr="LEERE LADEEINHEIT EINFÜGEN", inf_cn="分配空余充电器", inf="ALLOCATE EMPTY CHARGER", inf_f="INSERER UN CHARGEUR VIDE", inf_s="INSERTA EL CARGADOR VACIO", vm="allocatecover", ar="allocateecover" },
        new step {mod="Change Charger Covers", inf_gr="LADEEINHEIT MANUELL ANSCHRAUBEN", inf_cn="手动拧上螺丝", inf="SCREW MANUALLY", inf_f="VISSER MANUELLEMENT", inf_s="ATORNILLA EL CARGADOR", hl="cover4screw1", hl2="cover4screw2",hl3="cover5screw1", hl4="cover5screw2", vh="coversunscrew",blk=true},
        new step {mod="Change Charger Bpals", inf_gr="LADEEINHEIT MANUELL ABSCHRAUBEN", inf_cn="手动旋开螺丝", inf="UNSCREW MANUALLY", inf_f="DEVISSER MANUELLEMENT", inf_s="DESATORNILLA EL CARGADOR", hl="bpalunscrew1", hl2="bpalunscrew2", vh="bpalunscrew",blk=true},
        new step {mod="Change Charger Bpals", inf_gr="LADEEINHEIT ENTFERNEN (3)", inf_cn="移除充电器（3）", inf="REMOVE CHARGER (3)", inf_f="ENLEVER LE CHARGEUR (3)", inf_s="QUITA EL CARGADOR (3)", hl="bpalcharger1", hl2="bpalcharger2", ar="pbalcharger", vm="number3"},
        new step {mod="Change Charger Bpals", inf_gr="LEERE LADEEINHEIT EINFÜGEN", inf_cn="分配空余充电器", inf="ALLOCATE EMPTY CHARGER", inf_f="INSERER UN CHARGEUR VIDE", inf_s="INSERTA EL CARGADOR VACIO", vm="allocatebpalcharger", ar="allocatebpal" },
        new step {mod="Change Charger Bpals", inf_gr="LADEEINHEIT MANUELL ANSCHRAUBEN", inf_cn="手动拧上螺丝", inf="SCREW MANUALLY", inf_f="VISSER MANUELLEMENT", inf_s="ATORNILLA EL CARGADOR", hl="bpalunscrew1", hl2="bpalunscrew2", vh="bpalunscrew",blk=true},
        new step {mod="Change Charger Pack", inf_gr="LADEEINHEIT ENTFERNEN (6)", inf_cn="移除充电器（6）", inf="GO UP CHARGER (6)", inf_f="ENLEVER LE CHARGEUR (6)", inf_s="QUITA EL CARGADOR (6)", hl="packcharger", ar="packcharger", vm="number6"},
        new step {mod="Change Charger Pack", inf_gr="LEERE LADEEINHEIT EINFÜGEN", inf_cn="分配空余充电器", inf="ALLOCATE EMPTY CHARGER", inf_f="INSERER UN CHARGEUR VIDE", inf_s="INSERTA EL CARGADOR VACIO", vm="allocatepackcharger" },
        new step {mod="Change Charger Wpals", inf_gr="LADEEINHEIT ENTFERNEN (7)", inf_cn="移除充电器（7）", inf="REMOVE CHARGER (7)", inf_f="ENLEVER LE CHARGEUR (7)", inf_s="QUITA EL CARGADOR (7)", hl="wpalcharger", ar="wpalcharger", vm="number7"},
        new step {mod="Change Charger Wpals", inf_gr="LEERE LADEEINHEIT EINFÜGEN", inf_cn="分配空余充电器", inf="ALLOCATE EMPTY CHARGER", inf_f="INSERER UN CHARGEUR VIDE", inf_s="INSERTA EL CARGADOR VACIO", vm="allocatewpalcharger",ar="allocatewpal" },
        new step {mod="Recycling Packs", inf_gr="NFC-TAG ENTFERNEN", inf_cn="手动移除NFC标签", inf="REMOVE NFC LABEL MANUALLY", inf_f=string.Empty, inf_s="QUITA LA ETIQUETA NFC", vm="pack",blk=true },
        new step {mod="Recycling Packs", inf_gr="PLASTIKFOLIE ENTFERNEN", inf_cn="手动移除塑料膜", inf="REMOVE PLASTIC FILM MANUALLY", inf_f=string.Empty, inf_s="QUITA EL FILM", vm="pack2", blk=true },
        new step {mod="Recycling Packs", inf_gr="WEISSE PALETTE ENTFERNEN UND ZUR LADEEINHEIT SENDEN (7)", inf_cn="移除白色托盘并送至充电器（7）", inf="REMOVE WHITE PALLET AND SEND TO CHARGER (7)", inf_f=string.Empty, inf_s="QUITA EL PALLET BLANCO Y ENVIALO AL CARGADOR (7)", hl="wpalcharger", vm="wp",blk=true },

        new step {mod="Recycling Canisters", inf_gr="QR-TAG ENTFERNEN", inf_cn="手动移除QR标签", inf="REMOVE QR LABEL MANUALLY", inf_f="ENLEVER MANUELLEMENT L'ETIQUETTE QR", inf_s="QUITA LA ETIQUETA QR", vm="canister" },
        new step {mod="Recycling Canisters", inf_gr="ECKIGE ABDECKUNG ENTFERNEN UND ZUR LADEEINHEIT SENDEN (4)", inf_cn="移除方形盖并送至充电器（4）", inf="REMOVE SQUARE COVER AND SEND TO CHARGER (4)", inf_f="ENLEVER LE COUVERCLE CARRE ET LE METTRE DANS LE CHARGEUR (4)", inf_s="QUITA LA TAPA CUADRADA Y ENVIALA AL CARGADOR (4)", hl="covercharger1", vm="sqcacover", blk=true },
        new step {mod="Recycling Canisters", inf_gr="RUNDE ABDECKUNG ENTFERNEN UND ZUR LADEEINHEIT SENDEN (5)", inf_cn="移除圆形盖并送至充电器（5）", inf="REMOVE ROUND COVER AND SEND TO CHARGER (5)", inf_f="ENLEVER LE COUVERCLE ROND ET LE METTRE DANS LE CHARGEUR (5)", inf_s="QUITA LA TAPA REDONDA Y ENVIALA AL CARGADOR (5)", hl="covercharger2", vm="rocacover", blk=true },
        new step {mod="Recycling Canisters", inf_gr="ROHMATERIAL AUS DEM BEHÄLTER ENTFERNEN", inf_cn="手动移除原材料", inf="REMOVE RAW MATERIAL MANUALLY", inf_f="ENLEVER LA MATIERE BRUTE", inf_s="QUITA LA MATERIA PRIMA DEL BOTE", vm="rmca" },
        new step {mod="Recycling Canisters", inf_gr="ECKIGEN BEHÄLTER ENTFERNEN UND ZUR LADEEINHEIT SENDEN (2)", inf_cn="移除方形罐并送至充电器（2）", inf="REMOVE SQUARE CANISTER AND SEND TO CHARGER (2)", inf_f="ENLEVER LA BOITE CARRE ET LA METTRE DANS LE CHARGEUR (2)", inf_s="QUITA EL BOTE CUADRADO Y ENVIALO AL CARGADOR (2)", hl="canistercharger1", ar="allocateecharger", vm="sqca", blk=true },
        new step {mod="Recycling Canisters", inf_gr="RUNDEN BEHÄLTER ENTFERNEN UND ZUR LADEEINHEIT SENDEN (1)", inf_cn="移除圆形罐并送至充电器（1）", inf="REMOVE ROUND CANISTER AND SEND TO CHARGER (1)", inf_f="ENLEVER LA BOITE RONDE ET LA METTRE DANS LE CHARGEUR (1)", inf_s="QUITA EL BOTE REDONDO Y ENVIALO AL CARGADOR (1)", hl="canistercharger2", ar="allocateecharger", vm="roca", blk=true },

        new step {mod="Recycling Pack Of Canisters", inf_gr="PAKET ENTFERNEN UND ZUR LADEEINHEIT SENDEN (6)", inf_cn="移除包裹并送至充电器（6）", inf="REMOVE PACK AND SEND TO CHARGER (6)", inf_f="ENLEVER LE PACK ET LE METTRE DANS LE CHARGEUR (6)", inf_s="QUITA EL PACK Y ENVIALO AL CARGADOR (6)", hl="packcharger", vm="paca", blk=true },

        new step {mod="Recycling Pallet With Canisters", inf_gr="BLAUE PALETTE ENTFERNEN UND ZUR LADEEINHEIT SENDEN (3)", inf_cn="移除蓝色托盘并送至充电器（3）", inf="REMOVE BLUE PALLET AND SEND TO CHARGER (3)", inf_f="ENLEVER LA PALLETTE BLEUE ET LA METTRE DANS LE CHARGEUR (3)", inf_s="QUITA EL PALLET AZUL Y ENVIALO AL CARGADOR (3)", hl="bpalcharger1", hl2="bpalcharger2", vm="bp", blk=true }
    };

    /// <summary>
    /// Stops drawing every collected descendant by disabling its Renderer; the objects stay active.
    /// GetComponentInChildren checks the object itself first, so r2 is often the same renderer as
    /// r, and otherwise it is the first active renderer below.
    /// </summary>
    void hideallsif413()
    {
        int count = sif413childs.Count;
        for (int k = 0; k < count; k++)
        {
            Renderer r = sif413childs[k].GetComponent<Renderer>();
            if (r) { r.enabled = false; }
            Renderer r2 = sif413childs[k].GetComponentInChildren<Renderer>();
            if (r2) { r2.enabled = false; }
        }
    }

    /// <summary>
    /// Adds children before their own children. For a root with children B and D, where B has a
    /// child C, the list becomes B, C, D.
    /// </summary>
    void getchildren(GameObject g)
    {
        int k, count = g.transform.childCount;
        for (k = 0; k < count; k++)
        {
            sif413childs.Add(g.transform.GetChild(k).gameObject);
            getchildren(g.transform.GetChild(k).gameObject);
        }
    }

    void Start () {

        tick = System.Environment.TickCount;

        // FindGameObjectWithTag and GetComponentInChildren skip inactive objects, so sif413 is
        // switched on before any tagged object under it is looked up or its renderers are
        // searched.
        sif413.SetActive(true);
        // save childs to be able to turn them off later
        getchildren(sif413);
        // don't put it off, had a bug with objects that wouldn't show back
        if (!main.demomode.isOn)
            hideallsif413();

        // get step items and disable them all
        int k, count = steps.Length;
        // The first pass only looks up objects. It must finish before anything is deactivated,
        // because the lookups cannot see inactive objects.
        for (k=0;k<count;k++) {
            Debug.Log("Initializing step#" + k.ToString());
            // Each hl slot is skipped when its string is null or empty, which leaves onhl and ohl
            // null.
            if (steps[k].hl!=null && steps[k].hl.Length>0) {
                // Returns the first active object carrying the tag, or null if there is none.
                // Unity throws if the tag is not defined in the project, so every tag built here,
                // including the "hl" variant, must exist.
                steps[k].onhl = GameObject.FindGameObjectWithTag(steps[k].hl);
                steps[k].ohl = GameObject.FindGameObjectWithTag(steps[k].hl + "hl");
                // The plain object is kept visible; only the highlight objects are hidden in the
                // second pass.
                if (steps[k].onhl)
                    steps[k].onhl.SetActive(true);
            }
            if (steps[k].hl2 != null && steps[k].hl2.Length > 0) {
                steps[k].onhl2 = GameObject.FindGameObjectWithTag(steps[k].hl2);
                steps[k].ohl2 = GameObject.FindGameObjectWithTag(steps[k].hl2 + "hl");
                if (steps[k].onhl2)
                    steps[k].onhl2.SetActive(true);
            }
            if (steps[k].hl3 != null && steps[k].hl3.Length > 0) {
                steps[k].onhl3 = GameObject.FindGameObjectWithTag(steps[k].hl3);
                steps[k].ohl3 = GameObject.FindGameObjectWithTag(steps[k].hl3 + "hl");
                if (steps[k].onhl3)
                    steps[k].onhl3.SetActive(true);
            }
            if (steps[k].hl4 != null && steps[k].hl4.Length > 0) {
                steps[k].onhl4 = GameObject.FindGameObjectWithTag(steps[k].hl4);
                steps[k].ohl4 = GameObject.FindGameObjectWithTag(steps[k].hl4 + "hl");
                if (steps[k].onhl4)
                    steps[k].onhl4.SetActive(true);
            }
            // The vm, vh and ar objects are only looked up here; they are hidden in the second
            // pass and shown again by refreshsteps.
            if (steps[k].vm!=null && steps[k].vm.Length>0)
                steps[k].ovm = GameObject.FindGameObjectWithTag(steps[k].vm + "vm");
            if (steps[k].vh!=null && steps[k].vh.Length>0)
                steps[k].ovh = GameObject.FindGameObjectWithTag(steps[k].vh + "vh");
            if (steps[k].ar!=null && steps[k].ar.Length > 0)
                steps[k].oar = GameObject.FindGameObjectWithTag(steps[k].ar + "ar");
        }
        // Deactivation waits until every step has resolved its objects, because several steps
        // share tags. For example, "canisunscrew" is the vh of two canister steps and
        // "wpalcharger" is an hl in two procedures. Hiding them inside the first loop would leave
        // the later steps with null references.
        for (k = 0; k < count; k++) {
            if (steps[k].ohl) steps[k].ohl.SetActive(false);
            if (steps[k].ohl2) steps[k].ohl2.SetActive(false);
            if (steps[k].ohl3) steps[k].ohl3.SetActive(false);
            if (steps[k].ohl4) steps[k].ohl4.SetActive(false);
            if (steps[k].ovm) steps[k].ovm.SetActive(false);
            if (steps[k].ovh) steps[k].ovh.SetActive(false);
            if (steps[k].oar) steps[k].oar.SetActive(false);
        }

        // Sets every sif413 material that has a _Color to alpha 0.5, so the model is drawn half
        // transparent.
        int count2 = sif413childs.Count;
        for (k = 0; k < count2; k++) {
            Renderer rr = sif413childs[k].GetComponent<Renderer>();
            if (rr) {
                // Every material slot of the renderer is handled, not just the first.
                int m, mc = rr.materials.Length;
                for (m = 0; m < mc; m++) {
                    if (rr.materials[m].HasProperty("_Color")) {
                        // For example, an opaque red (1,0,0,1) becomes (1,0,0,0.5), which sends it
                        // through the transparent branch of applymatcol.
                        Color mc2 = rr.materials[m].color;
                        mc2.a = 0.5f;
                        applymatcol(rr.materials[m], mc2);
                    }
                }
            }
        }
    }

    private void Update()
    {
        // bug, vuforia seems to launch recognition by default ?
        if (disabletrackerfirsttime == 1 && TrackerManager.Instance != null && TrackerManager.Instance.GetTracker<ObjectTracker>() != null)
        {
            // Runs on the first frame where the ObjectTracker exists, and is not repeated because
            // the flag is cleared.
            TrackerManager.Instance.GetTracker<ObjectTracker>().Stop();
            Debug.Log("stop recognize");
            disabletrackerfirsttime = 0;
        }

        // continuously rotate the ar menu elements (only those that have to be rotated)
        int k, count = steps.Length, onlythiscount=1;
        for (k = 0; k < count; k++) {
            if (steps[k].mod == curmode)
            {
                // Turns the step's vh object by 1 degree about its local x axis each frame, so the
                // speed depends on frame rate. Only the third "Emergency" step sets ha2 this way.
                if (onlythiscount == curstep && steps[k].ha2!=null && steps[k].ha2== "rotatex-") {
                        curvh.transform.Rotate(new Vector3(1, 0, 0));
                }

                onlythiscount++;
            }
        }

        // blink highlihgt blocs
        if (System.Environment.TickCount - _tick > 500) {
            // This block runs at most once per 500 ms of TickCount, which gives the half-second
            // blink period.
            _tick = System.Environment.TickCount;
            // Flips between 1 and 0: with blink 1 the highlights show and the ha trigger fires,
            // with blink 0 they hide and "Idle" fires.
            blink = 1 - blink;
            onlythiscount = 1; count=steps.Length;
            for (k = 0; k < count; k++) {
                if (steps[k].mod == curmode)
                {
                    if (onlythiscount==curstep)
                    {
                        // curvh is the object refreshsteps activated for this step. The Animator
                        // is searched under it each time rather than stored.
                        if (steps[k].ha!=null) {
                            if (blink==1)
                                curvh.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash(steps[k].ha));
                            else
                                curvh.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("Idle"));
                        }

                        // Only steps flagged blk toggle their plain objects; the others stay as
                        // refreshsteps left them.
                        if (steps[k].blk) {
                            if (steps[k].onhl)
                                steps[k].onhl.SetActive(blink != 0);
                            if (steps[k].onhl2)
                                steps[k].onhl2.SetActive(blink != 0);
                            if (steps[k].onhl3)
                                steps[k].onhl3.SetActive(blink != 0);
                            if (steps[k].onhl4)
                                steps[k].onhl4.SetActive(blink != 0);
                            // Leaves the loop once the blinking step is handled; later entries
                            // could not match curstep anyway.
                            break;
                        }
                    }
                    onlythiscount++;
                }
            }
        }

        // Detection is judged by the scan prompt becoming inactive, not by reading the tracker
        // here.
        if (waitmarkdetection == 1) {
            // mark detected !
            if (!pleasescantargettext.activeInHierarchy) {
                // Cleared so the menu is opened only once for each scan.
                waitmarkdetection = 0;
                // wait for the text to disappear, then enable menu !
                markdetected = 1;
                productname.SetActive(true);
                menulevel1.SetActive(true);
                // hide all 413
                if (!main.demomode.isOn)
                    hideallsif413();
            }
        }
    }

    /// <summary>
    /// Deactivates every current object that is set, across all four slots. The curnhl plain
    /// objects are not touched here; refreshsteps reactivates them right after.
    /// </summary>
    void hideforsteps() {
        if (curhl)
            curhl.SetActive(false);
        if (curvm)
            curvm.SetActive(false);
        if (curvh)
            curvh.SetActive(false);
        if (curar)
            curar.SetActive(false);
        if (curhl2)
            curhl2.SetActive(false);
        if (curvm2) {
            curvm2.SetActive(false);
        }
        if (curvh2) {
            curvh2.SetActive(false);
        }
        if (curar2) {
            curar2.SetActive(false);
        }
        if (curhl3)
            curhl3.SetActive(false);
        if (curvm3) {
            curvm3.SetActive(false);
        }
        if (curvh3) {
            curvh3.SetActive(false);
        }
        if (curar3) {
            curar3.SetActive(false);
        }
        if (curhl4)
            curhl4.SetActive(false);
        if (curvm4) {
            curvm4.SetActive(false);
        }
        if (curvh4) {
            curvh4.SetActive(false);
        }
        if (curar4) {
            curar4.SetActive(false);
        }
    }

	/// <summary>
	/// Hides the previous step's objects, updates the buttons and the counter, then finds the
	/// current entry and shows its text and objects. It is called only after curstep, maxstep or
	/// curmode change.
	/// </summary>
	void refreshsteps () {
        hideforsteps();

        // Reactivates the previous step's plain objects, which blinking may have left switched
        // off.
        if (curnhl)
            curnhl.SetActive(true);
        if (curnhl2)
            curnhl2.SetActive(true);
        if (curnhl3)
            curnhl3.SetActive(true);
        if (curnhl4)
            curnhl4.SetActive(true);

        // Hides back on the first step and forward on the last. With maxstep 1, both are hidden.
        stepbackwardbutton.SetActive(curstep != 1);
        stepforwardbutton.SetActive(curstep != maxstep);
        // For example, the second of six steps shows "Step 2/6".
        stepinfos.text = "Step " + curstep.ToString() + "/" + maxstep.ToString();

        int k, count = steps.Length, onlythiscount=1;
        for (k = 0; k < count; k++)
        {
            if (steps[k].mod == curmode)
            {
                if (onlythiscount == curstep)
                {
                    // Index 0, or any value outside 1 to 4, shows the txt-based inf text.
                    switch (language)
                    {
                        case 1: infos.text = steps[k].inf_s; break;
                        case 2: infos.text = steps[k].inf_f; break;
                        case 3: infos.text = steps[k].inf_cn; break;
                        case 4: infos.text = steps[k].inf_gr; break;
                        default: infos.text = steps[k].inf; break;
                    }
                    // A null hl clears curhl but keeps the previous curnhl. Because both are taken
                    // from the same entry when hl is set, the plain and highlight objects stay
                    // paired.
                    if (steps[k].hl != null)
                    {
                        curnhl = steps[k].onhl;
                        curhl = steps[k].ohl;
                        if (curhl) {
                            Debug.Log("activate hl for step " + k.ToString());
                            curhl.SetActive(true);
                            // The renderer is switched back on in case it was disabled, for
                            // example by hideallsif413, so that activating the object also makes
                            // it visible.
                            Renderer r = curhl.GetComponent<Renderer>();
                            if (r)
                                r.enabled = true;
                        }
                    }
                    else
                        curhl = null;
                    if (steps[k].hl2!=null) {
                        curnhl2 = steps[k].onhl2;
                        curhl2 = steps[k].ohl2;
                        if (curhl2) { 
                            curhl2.SetActive(true);
                            Renderer r = curhl2.GetComponent<Renderer>();
                            if (r)
                                r.enabled = true;
                        }
                    }
                    else
                        curhl2 = null;
                    if (steps[k].hl3!=null)
                    {
                        curnhl3 = steps[k].onhl3;
                        curhl3 = steps[k].ohl3;
                        if (curhl3)
                        {
                            curhl3.SetActive(true);
                            Renderer r = curhl3.GetComponent<Renderer>();
                            if (r)
                                r.enabled = true;
                        }
                    }
                    else
                        curhl3 = null;
                    if (steps[k].hl4!=null)
                    {
                        curnhl4 = steps[k].onhl4;
                        curhl4 = steps[k].ohl4;
                        if (curhl4) { 
                            curhl4.SetActive(true);
                            Renderer r = curhl4.GetComponent<Renderer>();
                            if (r)
                                r.enabled = true;
                        }
                    }
                    else
                        curhl4 = null;
                    // Each remaining slot follows the same pattern: take the resolved object if
                    // the string is set and show it, otherwise clear it so hideforsteps skips it.
                    if (steps[k].vm!=null) {
                        curvm = steps[k].ovm;
                        if (curvm) curvm.SetActive(true);
                    }
                    else
                        curvm = null;
                    if (steps[k].vm2 != null)
                    {
                        curvm2 = steps[k].ovm2;
                        if (curvm2) curvm2.SetActive(true);
                    }
                    else
                        curvm2 = null;
                    if (steps[k].vm3 != null)
                    {
                        curvm3 = steps[k].ovm3;
                        if (curvm3) curvm3.SetActive(true);
                    }
                    else
                        curvm3 = null;
                    // curvh is also used by Update for the rotation and the animator triggers,
                    // which depend on it being this step's vh object.
                    if (steps[k].vh!=null) {
                        curvh = steps[k].ovh;
                        if (curvh) curvh.SetActive(true);
                    }
                    else
                        curvh = null;
                    if (steps[k].ar!=null) {
                        curar = steps[k].oar;
                        if (curar) curar.SetActive(true);
                    }
                    else
                        curar = null;
                    // Returns as soon as the current entry is shown; only the matching entry is
                    // processed.
                    return;
                }
                onlythiscount++;
            }
        }
        // Reached only when curstep is 0, exceeds the number of entries for curmode, or no entry
        // has that mod.
        infos.text = "??? unknow ???";
    }

    /// <summary>
    /// The step stays at 1 at the lower end, but the view is still refreshed.
    /// </summary>
    public void stepbackward() {
        if (maxstep == 0)
            return;
        if (curstep>1)
            curstep--;
        refreshsteps();
    }

    /// <summary>
    /// Advances at most to maxstep, then refreshes. At the last step it only redraws the same step.
    /// </summary>
    public void stepforward() {
        if (maxstep == 0)
            return;
        if (curhl)
            curhl.SetActive(false);
        if (curhl2)
            curhl2.SetActive(false);
        if (curhl3)
            curhl3.SetActive(false);
        if (curhl4)
            curhl4.SetActive(false);
        if (curstep<maxstep)
            curstep++;
        refreshsteps();
    }

    /// <summary>
    /// Starts a procedure. cur is the 1-based starting entry and max must equal the number of
    /// entries with this mod.
    /// </summary>
    void setsteps(string mode, uint cur, uint max) {
        Debug.Log(mode);
        curmode = mode;
        curstep = cur;
        maxstep = max;
        refreshsteps();
    }

    /// <summary>
    /// Starts recognition and opens the scan prompt. Update then waits for the prompt to close
    /// before showing productname and menulevel1.
    /// </summary>
    public void recognizeproductmenubutton() {
        ObjectTracker ot = TrackerManager.Instance.GetTracker<ObjectTracker>();
        TrackerManager.Instance.GetTracker<ObjectTracker>().Start();
        Debug.Log("start recognize");            
        pleasescantargettext.SetActive(true);
        menulevel0.SetActive(false);
        waitmarkdetection = 1;
    }
    /// <summary>
    /// Walks every row of transls and, for each, every Text object Resources.FindObjectsOfTypeAll
    /// returns, inactive ones included. A text equal to the old language's entry is replaced with
    /// the new one; for example, going from 0 to 2 turns "Exit" into "Quitter".
    /// </summary>
    void setlanguage(int l) {
        Text[] txts = Resources.FindObjectsOfTypeAll<UnityEngine.UI.Text>();

        for (int k=0;k<transls.Length;k++) {
            string f=string.Empty, t=string.Empty;
            // f is the string currently on screen for this row, so language must still hold the
            // old index here.
            switch (language)
            {
                case 0: f = transls[k].txt; break;
                case 1: f = transls[k].txt_s; break;
                case 2: f = transls[k].txt_f; break;
                case 3: f = transls[k].txt_cn; break;
                case 4: f = transls[k].txt_gr; break;
            }
            switch (l)
            {
                case 0: t = transls[k].txt; break;
                case 1: t = transls[k].txt_s; break;
                case 2: t = transls[k].txt_f; break;
                case 3: t = transls[k].txt_cn; break;
                case 4: t = transls[k].txt_gr; break;
            }
            // Only exact, whole-string matches change; a Text holding step instructions is not in
            // transls and is left alone.
            for (int j = 0; j < txts.GetLength(0); j++) {
                if (txts[j].text == f)
                    txts[j].text = t;
            }
        }
        // Updated only after every row is replaced; refreshsteps uses the new index from the next
        // step change onward.
        language = l;
    }
    /// <summary>
    /// Every language button closes the language panel, reopens menulevel0, hides the back control
    /// and applies its index: 0 here, 1 Spanish, 2 French, 3 Chinese, 4 German.
    /// </summary>
    public void englishmenubutton() {
        menulevel0_0.SetActive(false);
        menulevel0.SetActive(true);
        backmenu.SetActive(false);

        setlanguage(0);
    }
    public void frenchmenubutton() {
        menulevel0_0.SetActive(false);
        menulevel0.SetActive(true);
        backmenu.SetActive(false);

        setlanguage(2);
    }
    public void chinesemenubutton() {
        menulevel0_0.SetActive(false);
        menulevel0.SetActive(true);
        backmenu.SetActive(false);

        setlanguage(3);
    }
    public void germanmenubutton() {
        menulevel0_0.SetActive(false);
        menulevel0.SetActive(true);
        backmenu.SetActive(false);

        setlanguage(4);
    }
    public void spanishmenubutton() {
        menulevel0_0.SetActive(false);
        menulevel0.SetActive(true);
        backmenu.SetActive(false);

        setlanguage(1);
    }
    /// <summary>
    /// Application.Quit has no effect when running in the Unity editor.
    /// </summary>
    public void exitmenubutton() {
        Application.Quit();
    }
    /// <summary>
    /// Swaps menulevel0 for the language panel.
    /// </summary>
    public void languagemenubutton() {
        menulevel0.SetActive(false);
        menulevel0_0.SetActive(true);
    }
    public void PointerEnter() {
        int dbg = 1;
    }
    /// <summary>
    /// Hides the product menu whenever this pointer-exit hook fires.
    /// </summary>
    public void PointerExit() {
        menulevel1.SetActive(false);
        int dbg = 1;
    }
    /// <summary>
    /// The quick start, change charger and recycling buttons open a submenu of menulevel1; the
    /// emergency button starts its procedure directly.
    /// </summary>
    public void quickstartmenubutton() {
        menulevel1.SetActive(false);
        menulevel1_0.SetActive(true);
    }
    /// <summary>
    /// Hides the menu, shows the step bar and starts the six "Emergency" entries at step 1.
    /// </summary>
    public void emergencystopmenubutton() {
        menulevel1.SetActive(false);
        backmenu.SetActive(false);
        bottombar.SetActive(true);
        setsteps("Emergency", 1, 6);
    }
    public void changechargermenubutton() {
        menulevel1.SetActive(false);
        menulevel1_1.SetActive(true);
    }
    public void recyclingmenubutton() {
        menulevel1.SetActive(false);
        menulevel1_2.SetActive(true);
    }
    /// <summary>
    /// Each procedure button closes its submenu, shows the bottom bar and passes setsteps a mod
    /// string and count that match the steps table, here the six "Quick Start" entries.
    /// </summary>
    public void runningmodemenubutton() {
        menulevel1_0.SetActive(false);
        backmenu.SetActive(false);
        bottombar.SetActive(true);
        setsteps("Quick Start", 1, 6);
    }
    public void stopmodemenubutton() {
        menulevel1_0.SetActive(false);
        backmenu.SetActive(false);
        bottombar.SetActive(true);
        setsteps("Quick Start#2", 1, 1);
    }
    public void resetmodemenubutton() {
        menulevel1_0.SetActive(false);
        backmenu.SetActive(false);
        bottombar.SetActive(true);
        setsteps("Quick Start#3", 1, 3);
    }
    public void bluepalletsmenubutton() {
        menulevel1_1.SetActive(false);
        backmenu.SetActive(false);
        bottombar.SetActive(true);
        setsteps("Change Charger Bpals", 1, 4);
    }
    public void canistersmenubutton() {
        menulevel1_1.SetActive(false);
        backmenu.SetActive(false);
        bottombar.SetActive(true);
        setsteps("Change Charger Canister", 1, 4);
    }
    public void coversmenubutton() {
        menulevel1_1.SetActive(false);
        backmenu.SetActive(false);
        bottombar.SetActive(true);
        setsteps("Change Charger Covers", 1, 4);
    }
    public void packsmenubutton() {
        menulevel1_1.SetActive(false);
        backmenu.SetActive(false);
        bottombar.SetActive(true);
        setsteps("Change Charger Pack", 1, 2);
    }
    public void whilepalletsmenubutton() {
        menulevel1_1.SetActive(false);
        backmenu.SetActive(false);
        bottombar.SetActive(true);
        setsteps("Change Charger Wpals", 1, 2);
    }
    public void palletofpacksmenubutton() {
        menulevel1_2.SetActive(false);
        backmenu.SetActive(false);
        bottombar.SetActive(true);
        setsteps("Recycling Packs", 1, 3);
    }
    public void packofcanistersmenubutton() {
        menulevel1_2.SetActive(false);
        backmenu.SetActive(false);
        bottombar.SetActive(true);
        setsteps("Recycling Pack Of Canisters", 1, 1);
    }
    public void palletwithcanistermenubutton() {
        menulevel1_2.SetActive(false);
        backmenu.SetActive(false);
        bottombar.SetActive(true);
        setsteps("Recycling Pallet With Canisters", 1, 1);
        backmenu.SetActive(false);
    }
    public void canisters2menubutton() {
        menulevel1_2.SetActive(false);
        backmenu.SetActive(false);
        bottombar.SetActive(true);
        setsteps("Recycling Canisters", 1, 6);
    }
    /// <summary>
    /// Closes the procedure and returns to the first menu. The tracker is stopped and markdetected
    /// is cleared, so mainmenubutton again toggles menulevel0 until a new scan succeeds.
    /// </summary>
    public void homemenubutton() {
        TrackerManager.Instance.GetTracker<ObjectTracker>().Stop();
        Debug.Log("stop recognize");
        bottombar.SetActive(false);
        hideforsteps();
        // Update no longer turns or blinks the hidden step.
        curmode = null;
        markdetected = 0;
        menulevel1.SetActive(false);
        menulevel0.SetActive(true);
        productname.SetActive(false);
    }
    /// <summary>
    /// Goes back one level. On the main or language panel it does nothing, during a scan it cancels
    /// recognition, and from a submenu it returns to menulevel1.
    /// </summary>
    public void backmenubutton() {
        if (menulevel0.activeInHierarchy || menulevel0_0.activeInHierarchy)
            return;
        // Cancelling leaves markdetected unchanged, so an earlier product detection still counts.
        if (pleasescantargettext.activeInHierarchy) {
            // back from recognized thing screen , go to main menu
            waitmarkdetection = 0;

            TrackerManager.Instance.GetTracker<ObjectTracker>().Stop();
            Debug.Log("stop recognize");
            pleasescantargettext.SetActive(false);
            backmenu.SetActive(false);
        } else {
            // back from anything else, exclude the markdetection off-waiting thingy, there is no menu !
            if (menulevel1.activeInHierarchy) {
                // Closing the product menu also hides the back control, because this is the top of
                // that branch.
                menulevel1.SetActive(false);
                backmenu.SetActive(false);
            }
            if (menulevel0.activeInHierarchy) {
                menulevel0.SetActive(false);
                backmenu.SetActive(false);
            }
            if (menulevel0_0.activeInHierarchy) {
                menulevel0_0.SetActive(false);
                menulevel0.SetActive(true);
            }
            // The three submenus of menulevel1 all return to it, and the back control stays
            // visible.
            if (menulevel1_0.activeInHierarchy) {
                menulevel1_0.SetActive(false);
                menulevel1.SetActive(true);
            }
            if (menulevel1_1.activeInHierarchy) {
                menulevel1_1.SetActive(false);
                menulevel1.SetActive(true);
            }
            if (menulevel1_2.activeInHierarchy) {
                menulevel1_2.SetActive(false);
                menulevel1.SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// Toggles the top menu for the current state. It returns on the main or language panel,
    /// cancels an open scan, and closes a submenu on its own. Otherwise it toggles menulevel1 with
    /// the back control after a detection, or menulevel0 without one.
    /// </summary>
    public void mainmenubutton() {
        if (menulevel0.activeInHierarchy || menulevel0_0.activeInHierarchy)
            return;         // you're already in the main menu !
        // No return follows the cancel, so control falls through. With no detection yet,
        // menulevel0 is inactive, so it and the back control are shown.
        if (pleasescantargettext.activeInHierarchy) {
            TrackerManager.Instance.GetTracker<ObjectTracker>().Stop();
            Debug.Log("stop recognize");
            pleasescantargettext.SetActive(false);
            backmenu.SetActive(false);
            waitmarkdetection = 0;
        }
        if (menulevel0_0.activeInHierarchy) {
            menulevel0_0.SetActive(false);
            backmenu.SetActive(false);
            return;
        }
        if (menulevel1_0.activeInHierarchy) {
            menulevel1_0.SetActive(false);
            backmenu.SetActive(false);
            return;
        }
        if (menulevel1_1.activeInHierarchy) {
            menulevel1_1.SetActive(false);
            backmenu.SetActive(false);
            return;
        }
        if (menulevel1_2.activeInHierarchy) {
            menulevel1_2.SetActive(false);
            backmenu.SetActive(false);
            return;
        }
        // Each branch toggles: a press opens the menu and back control, and the next press closes
        // both.
        if (markdetected == 1) {
            if (menulevel1.activeInHierarchy) {
                menulevel1.SetActive(false);
                backmenu.SetActive(false);
            } else {
                menulevel1.SetActive(true);
                backmenu.SetActive(true);
            }
        }
        else
        {
            if (menulevel0.activeInHierarchy) {
                menulevel0.SetActive(false);
                backmenu.SetActive(false);
            } else {
                menulevel0.SetActive(true);
                backmenu.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Sets a material's color and, when a "_Mode" property exists, switches its blend setup
    /// between opaque (alpha exactly 1) and premultiplied transparent (any other alpha). Materials
    /// without _Color are left unchanged.
    /// </summary>
    void applymatcol(Material material, Color col) {
        if (material == null) { int k = 1; return; }
        if (!material.HasProperty("_Color"))
            return;
        // Nothing is written when the color is already equal, which also skips the blend changes.
        if (material.color == col)
            return;
        // Alpha exactly 1 selects the opaque setup: blend One/Zero, depth writing on, all alpha
        // keywords off, and the shader's own render queue (-1).
        if (col.a == 1) {
            if (material.HasProperty("_Mode") && material.GetFloat("_Mode") != 0) {
                material.SetFloat("_Mode", 0);
                material.SetInt("_SrcBlend", 1);
                material.SetInt("_DstBlend", 0);
                material.SetInt("_ZWrite", 1);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = -1;
            }
        } else {
            // Any other alpha selects the transparent setup: blend One/OneMinusSrcAlpha, depth
            // writing off, premultiplied alpha on, and render queue 3000. Each setup is written
            // only when _Mode differs from its target.
            if (material.HasProperty("_Mode") && material.GetFloat("_Mode") != 3) {
                material.SetFloat("_Mode", 3);
                material.SetInt("_SrcBlend", 1);
                material.SetInt("_DstBlend", 10);
                material.SetInt("_ZWrite", 0);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = 3000;
            }
        }
        // The color is written last, after the blend mode matches its alpha.
        material.color = col;
    }
}
