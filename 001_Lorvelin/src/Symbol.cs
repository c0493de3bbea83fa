/*
 * Drives one clickable match symbol on a card. InitSymbol prepares a new or pooled instance with
 * its sprite, colour and luck flag, and MoveBetweenCards with FixedUpdate flies it from the back
 * card onto the field. A pointer press goes through ClickSymbol, which hands the symbol to the
 * classic or the normal card controller. When a controller eliminates it, EliminateSymbol picks
 * the combo sound and effect and fires an animator trigger, and the FinishEliminate animation
 * event later parks the object in the symbol pool. The symbolState field gates this cycle, and the
 * static events let other code react to each spawn and elimination.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.EventSystems;

public class Symbol : MonoBehaviour, IPointerDownHandler {
    //  Symbol search & match remove 素材
    public static Material ma;
    /// <summary>
    /// onSymbolSpawn is raised from InitSymbol. onSymbolEliminate is raised only from
    /// EliminateSymbol, not from DestroySymbol or DestroyWithSpiral.
    /// </summary>
    public static event OnSymbolSpawn onSymbolSpawn;
    public static event OnSymbolEliminate onSymbolEliminate;
    //  symbol状态
    public enum ESymbolState {
        IDLE,
        MOVING,
        WRONGCLICKED,
        ELIMINATING,
    };
    
    /// <summary>
    /// InitSymbol, the end of a move in FixedUpdate and FinishWrongState set IDLE. MoveBetweenCards
    /// sets MOVING, WrongClickSymbol sets WRONGCLICKED, and the three removal methods set
    /// ELIMINATING.
    /// </summary>
    private ESymbolState symbolState;

    public ESymbolState SymbolState {
        get { return symbolState; }
    }

    

    /// <summary>
    /// Set to true at the start of every press, even one dropped by ClickSymbol's guards, and set
    /// back to false only by a wrong click.
    /// </summary>
    public bool IsPlayerClicked{ get; private set; }

    //  是否是消除的最后一个符号
    private bool isLastEliminateSymbol= false;

    //  符号属性
    public int symbolID;
    public delegate void OnSymbolEliminate(Symbol symbol, bool inChain, int sequence, bool isLastSymbol);
    public delegate void OnSymbolSpawn(Symbol symbol);

    /// <summary>
    /// ClickSymbol ignores presses while this is 0.
    /// </summary>
    public int cardIndex;
    
    /*--------------------------------------*/

    //  移动时间
    [SerializeField]
    private float moveTime;
    //  当前移动时间
    private float currentMoveTime;
    //  移动时做缩放的比例
    private float symbolApexScale;
    //  移动时的俯仰角
    private float symbolMovePitch;

    /// <summary>
    /// initialAlpha is the shadow alpha at the start and end of a move, apexAlpha the alpha at the
    /// 20% point, and apexShadowOffset the local Y the shadow rises to by then.
    /// </summary>
    [SerializeField]
    private float initialAlpha;
    [SerializeField]
    private float apexAlpha;
    [SerializeField]
    private float apexShadowOffset;

    /*----------------Sfx & VFX----------------*/
    
    //  Symbol Audio Source & Clips
    [Header("Sound")]
    [SerializeField]
    private AudioSource symbolAudioSource;
    [SerializeField]
    private AudioClip mismatchAudioClip;
    /// <summary>
    /// GenerateComboSFX reads indices 0 to 2 for levels ONE to THREE, so this array needs at least
    /// three clips.
    /// </summary>
    [SerializeField]
    private AudioClip[] matchChainAudios;
    [SerializeField]
    private AudioClip furyAudioClip;

    [SerializeField]
    private AudioClip lorvelinAudioNormalPower;
    [SerializeField]
    private AudioClip lorvelinAudioGambleAddition;
    [SerializeField]
    private AudioClip lorvelinAudioGambleDecrease;
    [SerializeField]
    private AudioClip lorvelinAudioColorMatch;

    [SerializeField]
    private AudioClip pairMatchAudio;

    //  Symbol ComboVFX
    [Header("Combo VFX")]
    [SerializeField]
    private GameObject comboVFXFury;
    /// <summary>
    /// Only indices 0 and 1 are read, for levels ONE and TWO; level THREE spawns no effect.
    /// </summary>
    [SerializeField]
    private GameObject[] comboVFXs;
    [SerializeField]
    private GameObject comboVFXLorvelinPower;
    [SerializeField]
    private GameObject comboVFXGambleAddition;
    [SerializeField]
    private GameObject comboVFXGambleDecrease;
    [SerializeField]
    private GameObject comboVFXColorMatch;

    [SerializeField]
    private GameObject hintVFX;

    [SerializeField]
    private GameObject classicVFX;
    //  Symbol缩放比例
    private Vector3 symbolScale;

    /// <summary>
    /// The setter writes localScale at once, so the stored value and the transform stay in step
    /// until FixedUpdate rescales during a move.
    /// </summary>
    public Vector3 SymbolScale {
        get { return symbolScale; }
        set { symbolScale = value;
            transform.localScale = symbolScale; }
    }

    //  Symbol材料
    private Material symbolDefaultMaterial;
    public Material SymbolDefaultMaterial{
        get { return symbolDefaultMaterial; }
    }
    
    //  Symbol颜色
    private Color symbolDefaultColor;
    public Color SymbolDefaultColor {
        get { return symbolDefaultColor; }
    }

    //  Symbol本身的材质  
    [SerializeField]
    private Material spiralSpriteMaterial;

    //  Symbol随时间旋转的进度
    private float spiralStrength=0;
    //  是否正在使用螺旋材质
    private bool isSpiral = false; 
    //提示的动画对象
    private GameObject hintVFXGo;
    /// <summary>
    /// Created only when ShowHint is asked for the hand, which is why DestroyHint checks it for
    /// null.
    /// </summary>
    private GameObject handGo;
    //Classic模式提示动画对象
    private GameObject classicVFXGO;

    /// <summary>
    /// These hold the layers last passed to SetupSortingLayer. The colour-match paint reuses
    /// sortingLayer, and ChangeVFXSortingLayer applies vfxSortingLayer.
    /// </summary>
    [HideInInspector]
    public string sortingLayer;
    private string vfxSortingLayer;

    /// <summary>
    /// InitSymbol resets this to false.
    /// </summary>
    [HideInInspector]
    public bool isLinked = false;

    [SerializeField]
    private GameObject luckFlagPrefab;
    /// <summary>
    /// InitSymbol creates this child and names it "luckFlag", the name isLucky searches for when
    /// the field is empty.
    /// </summary>
    private GameObject luckFlagGo;

    public bool isLucky {
        get {
            //第一次使用时为null 此时由于gameObject尚未被disable 此逻辑有效
            if (luckFlagGo == null)
            {
                luckFlagGo = transform.FindChild("luckFlag").gameObject;
            }
            if (luckFlagGo != null)
            {
                // activeSelf reads the flag's own active setting, so the answer does not depend on
                // whether the symbol itself is active.
                return luckFlagGo.activeSelf ? true : false;
            }
            else
            {
                return false;
            }
        }
        set {
            //第一次使用时为null 此时由于gameObject尚未被disable 此逻辑有效
            if (luckFlagGo == null)
            {
                luckFlagGo = transform.FindChild("luckFlag").gameObject;
            }
            if (luckFlagGo != null)
            {
                luckFlagGo.SetActive(value);
            }
        }
    }

    //  Symbol的Icon
    [Header("Icon")]
    [SerializeField]
    private GameObject symbolIcon;
    [SerializeField]
    private SpriteRenderer iconSprite;
    [SerializeField]
    private GameObject iconScale;
    [SerializeField]
    private SpriteRenderer shadow;
    [SerializeField]
    private SymbolColor symbolColor;
    /// <summary>
    /// Cached icon colour; UNKNOWN means it has not been resolved yet.
    /// </summary>
    private ESymbolColor symbolIconColor;

    public ESymbolColor SymbolIconColor {
        get {
            // The lookup is lazy. If no SymbolColor child exists, the value stays UNKNOWN and the
            // search repeats on the next read.
            if (symbolIconColor == ESymbolColor.UNKNOWN) {
                SymbolColor symbolColor = GetComponentInChildren<SymbolColor>();
                symbolIconColor = symbolColor != null ? symbolColor.color : ESymbolColor.UNKNOWN;
            }
            return symbolIconColor;
        }
    }

    /// <summary>
    /// World positions for the flight: FixedUpdate interpolates transform.position between them.
    /// </summary>
    private Vector3 startPosition = Vector3.zero;
    private Vector3 targetPosition = Vector3.zero;

    //  初始化符号
    public bool InitSymbol(int symbolID, string symbolTheme, bool isReused = false,SpriteSet spriteSet = null) {
        // Pooled symbols are deactivated by FinishEliminate, so a reused instance must be switched
        // back on first.
        gameObject.SetActive(true);
        this.symbolID = symbolID;
        symbolState = ESymbolState.IDLE;
        isLinked = false;
       
        // The sprite is looked up by the symbol ID as a string key.
        iconSprite.sprite = spriteSet[symbolID.ToString()];

        Dictionary<int,ESymbolColor> symbolMatchColorDic ;
        // The colour comes from the battle data's theme first and then the symbol ID. An ID
        // missing from the inner map leaves the default ESymbolColor value.
        SymbolColorConfigs.symbolColorMatchDic.TryGetValue(BattleManager.Instance.battleData.symbolTheme, out symbolMatchColorDic);
        ESymbolColor symbolMatchColor;
        symbolMatchColorDic.TryGetValue(symbolID,out symbolMatchColor);
        symbolColor.color = symbolMatchColor;
        symbolIconColor = symbolColor.color;

        // Captured before the delayed material swap, so ResetSymbolMaterial and ResetMaterial
        // restore this icon's own material.
        symbolDefaultMaterial = iconSprite.material;
        // A tint left by CastColorTrick in a previous life is cleared to white before the default
        // colour is recorded, so SymbolDefaultColor is never the trick tint.
        if (_isColorTrick) {
            iconSprite.color = Color.white;
            _isColorTrick = false;
        }
        symbolDefaultColor = iconSprite.color;
        // The shadow copies the icon sprite but stays fully transparent until MoveBetweenCards
        // fades it in.
        shadow.sprite = iconSprite.sprite;
        shadow.color = new Color(0, 0, 0, 0);

        // A reused symbol keeps its existing flag. A fresh one gets a new instance, reparented and
        // scaled to 0.6 of the symbol, so a 1.15 symbol gets a 0.69 flag.
        if (!isReused || luckFlagGo == null)
        {
            luckFlagGo = Instantiate(luckFlagPrefab);
        }
        luckFlagGo.name = "luckFlag";
        luckFlagGo.transform.parent = this.transform;
        luckFlagGo.transform.localScale = this.transform.localScale * 0.6f;
        luckFlagGo.SetActive(false);
        
        // The first symbol ever initialised supplies the material that every symbol is later
        // given.
        if (ma == null) {
            ma = symbolDefaultMaterial;
        }
        // The coroutine waits until the end of the frame, then assigns the shared material to the
        // first SpriteRenderer found on this object or its children.
        StartCoroutine(delaySetMaterial());

        // Rebind returns the animator to its default state, so a reused symbol does not resume a
        // disappear or match animation.
        gameObject.GetComponent<Animator>().Rebind();

	    // Listeners run before the move settings below are read.
	    if (onSymbolSpawn != null)
	    {
	        onSymbolSpawn(this);
	    }

        // Each setting is passed by ref, so a configured value can replace the serialized or
        // previous one.
        BattleConfigs.TryGetValue("SymbolMoveTime", ref moveTime);
        BattleConfigs.TryGetValue("SymbolApexScale", ref symbolApexScale);
        BattleConfigs.TryGetValue("SymbolMovePitch", ref symbolMovePitch);

        gameObject.GetComponent<Animator>().SetBool("scaleDown", false);

        return true;
    }

    private IEnumerator delaySetMaterial()
    {
        // Waiting for the end of the frame lets the initialisation above finish before the
        // renderer's material is replaced.
        yield return new WaitForEndOfFrame();
        gameObject.GetComponentInChildren<SpriteRenderer>().material = ma;
    }

    //设置symbol的层级关系
    public void SetupSortingLayer(string sortingLayer, string vfxSortingLayer) {

        // layering id
        foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>()) {
            // Both the ID and the name are written on every child sprite.
            sr.sortingLayerID = SortingLayer.NameToID(sortingLayer);
            sr.sortingLayerName = sortingLayer;
        }
        // Particle renderers go on the separate effects layer so they can sort independently of
        // the sprites.
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) {
            ps.GetComponent<Renderer>().sortingLayerID = SortingLayer.NameToID(vfxSortingLayer);
            ps.GetComponent<Renderer>().sortingLayerName = vfxSortingLayer;
        }

        // MoveBetweenCards calls this midway through a flight to switch to "ThirdSymbol" and
        // "ThirdVFX", and later effects pick those layers up from here.
        this.sortingLayer = sortingLayer;
        this.vfxSortingLayer = vfxSortingLayer;
    }

    //设置symbol的缩放
    public void SetScale(int flipFactor, float scaleNum) {
        // Only X is multiplied by flipFactor. For example, -1 and 0.8 give (-0.8, 0.8, 1), which
        // mirrors the icon on the iconScale child without touching the root scale that the move
        // writes.
        this.iconScale.transform.localScale = new Vector3(flipFactor * scaleNum, scaleNum, 1);
        
    }

    //  判断两个Symbol是否相同
    public static bool IsSameKindOfSymbol(Symbol symbolOne, Symbol symbolTwo) {
        // Two symbols match on ID alone; colour and luck are ignored.
        if (symbolOne.symbolID == symbolTwo.symbolID) {
            return true;
        }
        return false;
    }

    //  消除符号
    public bool EliminateSymbol(
        int totalEliminateNum, 
        bool inChain = false, 
        int eliminateSequence = 0,
        bool isLast = false,
        ComboVFXLevel currentComboVFXLevel = ComboVFXLevel.ONE,
        bool isFurying = false) {

        // Stored so that FinishEliminate, running when the animation ends, knows whether to notify
        // the controller.
        isLastEliminateSymbol = isLast;

        // A chain member with a non-negative sequence gets the match animation, a sound and a
        // combo effect. Any other case only plays the disappear animation.
        if (inChain && eliminateSequence >= 0) {

            gameObject.GetComponent<Animator>().SetTrigger("match");

			GenerateComboSFX(eliminateSequence, currentComboVFXLevel, isFurying);

            symbolAudioSource.volume = 0.5f;
            StartCoroutine(DelayPlayComboAudio(0.1f));

            GenerateComboVFX(currentComboVFXLevel, isFurying);

        } else {
            gameObject.GetComponent<Animator>().SetTrigger("disappear");
        }

        // Fury points are counted for every eliminated symbol, in a chain or not.
        StoreGameplayData();

	    // Listeners run before the state changes, so they still see the previous state.
	    if (onSymbolEliminate != null) {
            onSymbolEliminate(this, inChain, eliminateSequence, isLast);
        }
        symbolState = ESymbolState.ELIMINATING;
        
        return true;
    }

    private void GenerateComboVFX(
        ComboVFXLevel currentComboVFXLevel, 
        bool isFurying) {

        GameObject comboVFX = null;

        // Fury takes precedence over both colour-match mode and the combo level.
        if (isFurying) {
            comboVFX = Instantiate(comboVFXFury);
        } 
        else if (!BattleManager.Instance.cardController.ShouldElimateSameColor) {
            switch (currentComboVFXLevel) {

                case ComboVFXLevel.ONE:
                    comboVFX = Instantiate(comboVFXs[0]);
                    break;

                case ComboVFXLevel.TWO:
                    comboVFX = Instantiate(comboVFXs[1]);
                    break;

                case ComboVFXLevel.THREE:
                    break;

                case ComboVFXLevel.DOBLE_NORMAL_POWER:
                    comboVFX = Instantiate(comboVFXLorvelinPower);
                    break;

                case ComboVFXLevel.GAMBLE_ADDITION:
                    comboVFX = Instantiate(comboVFXGambleAddition);
                    break;

                case ComboVFXLevel.GAMBLE_DECREASE:
                    comboVFX = Instantiate(comboVFXGambleDecrease);
                    break;

                default:break;
            }
        }
        else {
            comboVFX = Instantiate(comboVFXColorMatch);
        }

		if (comboVFX != null) {
			// Colour-match paint stays under the LorvelinInBattle object so it outlives this symbol,
			// which is pooled when the animation ends. It destroys itself after 2.1 s.
			if (BattleManager.Instance.cardController.ShouldElimateSameColor && !isFurying) {
				comboVFX.transform.SetParent(MonoSingleton<LorvelinInBattle>.instance.transform);
				comboVFX.transform.position = gameObject.transform.position;

				var lorvelinSkillColorMatchBuff = MonoSingleton<LorvelinInBattle>.instance.gameObject.GetComponent<LorvelinSkillColorMatchBuff>();
				// The paint is added to the buff's list only if that component is present.
				if (lorvelinSkillColorMatchBuff != null) {
					lorvelinSkillColorMatchBuff.paintVFXList.Add(comboVFX);
				}

				var lorvelinSkillColorMatchPaintCtrl = comboVFX.GetComponent<LorvelinSkillColorMatchPaintCtrl>();
				var symbolColor = GetComponentInChildren<SymbolColor>();
				// The paint is coloured, sorted, played and timed only when both components are
				// found.
				if (lorvelinSkillColorMatchPaintCtrl != null && symbolColor != null) {
					lorvelinSkillColorMatchPaintCtrl.SetColor(symbolColor.GetColor());
					lorvelinSkillColorMatchPaintCtrl.SetSort(sortingLayer);
					lorvelinSkillColorMatchPaintCtrl.Play();
					lorvelinSkillColorMatchPaintCtrl.DestroyByTime(2.1f);
				}
			}
			else {
				// Other effects are parented to the symbol and centred on it, and are destroyed
				// after 0.9 s.
				comboVFX.transform.parent = this.transform;
				comboVFX.transform.localPosition = Vector3.zero;
				ChangeVFXSortingLayer(comboVFX, isFurying);
				Destroy(comboVFX, 0.9f);
			}
		}
    }

    private void ChangeVFXSortingLayer(GameObject go, bool isFurying = false)
    {
        // Fury effects keep their prefab layers. All others move to the layer last given to
        // SetupSortingLayer.
        if (!isFurying)
        {
            Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in renderers)
            {
                r.sortingLayerName = this.vfxSortingLayer;
            }
        }

    }

    private void GenerateComboSFX(
        int eliminateSequence,
        ComboVFXLevel currentComboVFXLevel,
        bool isFurying) {

        // In fury, every symbol in the chain gets the fury clip regardless of its sequence.
        if (isFurying) {
            symbolAudioSource.clip = furyAudioClip;
        }
        else {
            // Outside fury, only the first symbol (sequence 0) gets a clip. Later ones get null,
            // so their delayed Play has nothing to sound.
            if (eliminateSequence == 0) {
                if (!BattleManager.Instance.cardController.ShouldElimateSameColor) {
                    switch (currentComboVFXLevel) {

                        case ComboVFXLevel.ONE:
                            symbolAudioSource.clip = matchChainAudios[0];
                            break;

                        case ComboVFXLevel.TWO:
                            symbolAudioSource.clip = matchChainAudios[1];
                            break;

                        case ComboVFXLevel.THREE:
                            symbolAudioSource.clip = matchChainAudios[2];
                            break;

                        case ComboVFXLevel.DOBLE_NORMAL_POWER:
                            symbolAudioSource.clip = lorvelinAudioNormalPower;
                            break;

                        case ComboVFXLevel.GAMBLE_ADDITION:
                            symbolAudioSource.clip = lorvelinAudioGambleAddition;
                            break;

                        case ComboVFXLevel.GAMBLE_DECREASE:
                            symbolAudioSource.clip = lorvelinAudioGambleDecrease;
                            break;

                        default:
                            break;
                    }
                }
                else {
                    symbolAudioSource.clip = lorvelinAudioColorMatch;
                }
            }
            else {
                symbolAudioSource.clip = null;
            }
        }
    }

    private IEnumerator DelayPlayComboAudio(float delayTime) {
        // Plays whatever clip is set once the delay ends.
        yield return new WaitForSeconds(delayTime);
        symbolAudioSource.Play();
    }

    private void StoreGameplayData() {
        // The symbol adds the furying rate in FURY_FURYING and the charge rate in FURY_CHARGING.
        // Any other fury state adds nothing.
        if (BattleManager.Instance.furyModeController.FuryState.Equals(EFuryState.FURY_FURYING)) {
            BattleManager.Instance.gameResult.gameplayFuryPoints += BattleManager.Instance.furyModeController.SuperChargePerSymbol;
        }
        if (BattleManager.Instance.furyModeController.FuryState.Equals(EFuryState.FURY_CHARGING)) {
            BattleManager.Instance.gameResult.gameplayFuryPoints += BattleManager.Instance.furyModeController.ChargePerSymbol;
        }
    }

    public bool DestroySymbol(bool inChain = false, int eliminateSequence = 0, bool isLast = false) {
        // Unlike EliminateSymbol, this only triggers disappear and sets ELIMINATING: there is no
        // sound, effect, fury point or onSymbolEliminate.
        gameObject.GetComponent<Animator>().SetTrigger("disappear");
        
        symbolState = ESymbolState.ELIMINATING;
        return true;

    }

    //  把符号从背后移到场上
    public void MoveBetweenCards(Vector3 targetPos) {
        // The symbol is pushed to local z -4 before startPosition is captured, so the flight
        // starts from that depth.
        gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, -4);
        symbolState = ESymbolState.MOVING;
        currentMoveTime = 0;
        targetPosition = targetPos;
        startPosition = transform.position;
        shadow.color = new Color(0, 0, 0, initialAlpha);
        // The symbol pitches over the first 15% of moveTime and levels out over the remaining 85%,
        // keeping its current Z rotation.
        LeanTween.rotateLocal(gameObject, new Vector3(symbolMovePitch, 0, transform.localEulerAngles.z), moveTime * 0.15f).setOnComplete(() => {
            LeanTween.rotateLocal(gameObject, new Vector3(0, 0, transform.localEulerAngles.z), moveTime * 0.85f);
        });
        // The shadow rises over the first 20% and falls over the last 80%, and the sorting layers
        // switch at the top.
        LeanTween.moveLocalY(shadow.gameObject, apexShadowOffset, moveTime * 0.2f).setOnComplete(() => {
            // sorting layer
            this.SetupSortingLayer("ThirdSymbol", "ThirdVFX");
            LeanTween.moveLocalY(shadow.gameObject, 0, moveTime * 0.8f);
        });
        // Shadow alpha goes from initial to apex and back, then snaps to zero when the move ends.
        LeanTween.alpha(shadow.gameObject, apexAlpha, moveTime * 0.2f).setOnComplete(() => {
            LeanTween.alpha(shadow.gameObject, initialAlpha, moveTime * 0.8f).setOnComplete(() => {
                shadow.color = new Color(0, 0, 0, 0);
            });
        });
    }

    //  符号移动
    void FixedUpdate() {
        // In FixedUpdate, Time.deltaTime reads the fixed step, so the move advances one physics
        // step per call.
        if (symbolState == ESymbolState.MOVING) {
            if (currentMoveTime < moveTime) {
                currentMoveTime += Time.deltaTime ;
                float factor = currentMoveTime / moveTime;
                if (factor < 1) {
                    // (f-1)^5+1 is an ease-out curve. At f = 0.5 it gives 0.96875, so most of the
                    // distance is covered early.
                    transform.position = Vector3.Lerp(startPosition,targetPosition, (factor-1) * (factor-1) * (factor-1) * (factor-1) * (factor - 1)  + 1);
                    // Scale peaks at symbolApexScale at f = 0.2 and is 1.15 at both ends. With
                    // apex 1.5, both f = 0.1 and f = 0.6 give 1.5 - 0.5 * 0.35 = 1.325.
                    float scaler = symbolApexScale;
                    if (factor < 0.2f) {
                        scaler -= (0.2f - factor) / 0.2f * (symbolApexScale - 1.15f);
                    } else {
                        scaler -= (factor - 0.2f) / 0.8f * (symbolApexScale - 1.15f);
                    }
                    transform.localScale = new Vector3(scaler, scaler, 1);
                } else {
                    // On the step that reaches moveTime, the symbol snaps to the target, scale
                    // 1.15 and local z -1.
                    transform.position = targetPosition;
                    transform.localScale = new Vector3(1.15f, 1.15f, 1);
                    transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -1);
                }
            } else {
                // The step after that returns the symbol to IDLE, so it accepts presses again.
                symbolState = ESymbolState.IDLE;
            }
        }
    }

    //  点击后会自动调用Runtime/EventSystem/Standalone Input Module检查碰撞
    public void OnMouseDown()
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Every press delivered by Unity's EventSystem is forwarded here.
        ClickSymbol();
    }

    //  给玩家点击Symbol的判定
    private void ClickSymbol() {

        IsPlayerClicked = true;

        //  故事模式下卡牌消除时不接受玩家消除符号的点击
        if (MonoSingleton<GlobleStateController>.instance.currentState == GlobleStateController.GameStates.DISABLE_INPUT) {
            return;
        }


        // Presses after the battle reaches COMPLETE are dropped.
        if (BattleManager.Instance.gameState == BattleManager.EGameState.COMPLETE) {
            return;
        }

        //  怪物卡的消除会调用卡牌卡的收回动画 这时候不响应玩家点击 
        if (cardIndex == 0) {
            return;
        }

        if (BattleManager.Instance.currentGameModeEntity.storyController != null && 
            BattleManager.Instance.currentGameModeEntity.storyController.OutroStoryState ==
            StoryController.EStoryState.playing
            ) {
            // Presses are dropped while an outro story is playing.
            return;
        }

        //  卡牌在从背后移动到上面时不响应点击
        if (BattleManager.Instance.cardController != null) {
            if (BattleManager.Instance.cardController.GetCardState() == CardStateController.CardStates.CLEAR_MATCHED_SYMBOLS_BEGIN ||
                BattleManager.Instance.cardController.GetCardState() == CardStateController.CardStates.CLEAR_MATCHED_SYMBOLS_DURATION ||
                BattleManager.Instance.cardController.GetCardState() == CardStateController.CardStates.MOVE_AND_CLEAR_BOTTOM_BEGIN ||
                BattleManager.Instance.cardController.GetCardState() == CardStateController.CardStates.MOVE_AND_CLEAR_BOTTOM_DURATION) {
                return;
            }
        }

        //  当且仅当符号空闲时响应点击
        if (symbolState == ESymbolState.IDLE) {

            // Input is disabled before the controller is asked, so no other symbol can be pressed
            // meanwhile. After a failed attempt, FinishWrongState re-enables it.
            MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;

            // Classic battles ask the classic controller to match; others ask the normal
            // controller to eliminate. A false result from either counts as a wrong click.
            if (BattleManager.Instance.battleData.isClassic) {
                if (!BattleManager.Instance.cardControllerClassic.TryToMatchSymbol(this)) {
                    WrongClickSymbol();
                }
            }
            else {
                if (!BattleManager.Instance.cardController.TryToEliminateSymbol(this)) {
                    WrongClickSymbol();
                }
            }
        }
    }

    //  给玩家点击错误符号的判定
    private void WrongClickSymbol() {

        // The mismatch clip plays at half volume.
        symbolAudioSource.clip = mismatchAudioClip;
        symbolAudioSource.volume = 0.5f;
        symbolAudioSource.Play();

        IsPlayerClicked = false;
        GetComponent<Animator>().SetTrigger("wrongClick");
        // WRONGCLICKED blocks further presses until FinishWrongState runs.
        symbolState = ESymbolState.WRONGCLICKED;

    }

    /*-------------------动画事件-------------------*/
    //  连击错误结束事件
    private void FinishWrongState() {
        // Animation event at the end of the wrong-click animation; it restores IDLE and global
        // input together.
        symbolState = ESymbolState.IDLE;
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
        
    }

    //  消除结束结束事件
    private void FinishEliminate() {
        // Only the symbol flagged last by EliminateSymbol tells the controller that the
        // elimination is complete. In fury, it also dispatches the flush-hand event.
        if (isLastEliminateSymbol) {
            BattleManager.Instance.cardController.OnEliminateComplete();
            //狂暴状态下触发flush hand的UI效果
            if (BattleManager.Instance.furyModeController.FuryState == EFuryState.FURY_FURYING)
            {
                LeanTween.dispatchEvent((int)LeanSystemTweenFactory.SystemEvents.FLUSH_HAND);
            }
        }

        // The symbol returns to the pool: it is reparented and deactivated, the icon scale is
        // reset, and alpha is restored to 1. The RGB channels are kept, so any trick tint lasts
        // until InitSymbol clears it.
        gameObject.transform.SetParent(BattleManager.Instance.cardController.symbolPool.transform);
        gameObject.SetActive(false);
        symbolIcon.transform.localScale = Vector3.one;
        iconSprite.color = new Color(iconSprite.color.r, iconSprite.color.g, iconSprite.color.b, 1);
        
    }

    public override string ToString() {
        // For example, symbol ID 7 gives "symbol7".
        return "symbol" + symbolID;
    }

    /// <summary>
    /// Each call instantiates a new hint effect under the symbol. The hand prefab is loaded from
    /// Resources only when asked for.
    /// </summary>
    public void ShowHint(bool isShowHand = false) {
        hintVFXGo = Instantiate(hintVFX);
        hintVFXGo.transform.parent = transform;
        hintVFXGo.transform.localPosition = Vector3.zero;
        ChangeVFXSortingLayer(hintVFXGo, false);
        if (isShowHand) {
            var obj = Resources.Load("Prefabs/UIControlHintHand");
            handGo = Instantiate(obj) as GameObject;
            handGo.transform.parent = transform;
            handGo.transform.localPosition = Vector3.zero;
        }
    }

    public void DestroyHint() {
        Destroy(hintVFXGo);
        if (handGo != null) {
            Destroy(handGo);
        }
    }

    /// <summary>
    /// The classic match effect is parented to the symbol, centred and put on the effects layer
    /// like the hint.
    /// </summary>
    public void ShowClassicMatchVFX() {
        classicVFXGO = Instantiate(classicVFX);
        classicVFXGO.transform.parent = transform;
        classicVFXGO.transform.localPosition = Vector3.zero;
        ChangeVFXSortingLayer(classicVFXGO, false);
    }

    public void DestroyClassicMatchVFX() {
        if (classicVFXGO != null) {
            Destroy(classicVFXGO);
        }
    }

    /// <summary>
    /// Set by CastColorTrick and cleared by InitSymbol, which also whitens the icon.
    /// </summary>
    bool _isColorTrick = false;
    public bool isColorTrick {
        get {
            return _isColorTrick;
        }
    }

    /// <summary>
    /// The tint does not change symbolDefaultColor, so ResetSymbolColor restores the earlier
    /// colour. The flag stays set, though.
    /// </summary>
    public void CastColorTrick(Color symbolFilteredColor) {
        _isColorTrick = true;
        this.iconSprite.color = symbolFilteredColor;
    }

    public void ResetSymbolMaterial() {
        this.iconSprite.material = symbolDefaultMaterial;
    }

    public void ResetSymbolColor() {
        this.iconSprite.color = this.symbolDefaultColor;
    }
    public void ChangeIcon(Sprite sprite) {
        this.iconSprite.sprite = sprite;
    }

    public void ChangeSpiralMaterial() {
        if (spiralSpriteMaterial != null) {
            iconSprite.material = spiralSpriteMaterial;
            // The sprite's UV rectangle is packed for the shader. For example, uv[0] = (0.25,
            // 0.75), uv[1] = (0.5, 0.75) and uv[2] = (0.25, 0.5) give (0.25, 0.5, 0.25, 0.25).
            // Nothing changes if no spiral material is assigned.
            float u = iconSprite.sprite.uv[0].x;
            float v = iconSprite.sprite.uv[2].y;
            float w = iconSprite.sprite.uv[1].x - iconSprite.sprite.uv[0].x;
            float h = iconSprite.sprite.uv[0].y - iconSprite.sprite.uv[2].y;
            
            Vector4 uvPos = new Vector4(u, v, w, h);

            isSpiral = true;
            iconSprite.material.SetVector("_uvPosData", uvPos);
        }
    }

    public void UpdateSpiralMaterial(float spiralStrength) {
        // The strength reaches the shader only while the spiral material is active.
        if (isSpiral && iconSprite.material != null) {
            iconSprite.material.SetFloat("_SpiralStrength", spiralStrength);
        }
    }

    /// <summary>
    /// Unlike ResetSymbolMaterial, this also clears isSpiral, so UpdateSpiralMaterial stops
    /// writing.
    /// </summary>
    public void ResetMaterial() {
        this.isSpiral = false;
        this.iconSprite.material = this.symbolDefaultMaterial;
    }

    public void DestroyWithSpiral() {
        // Triggers the shrink animation instead of the plain disappear one.
        gameObject.GetComponent<Animator>().SetTrigger("shrinkDisappear");
        symbolState = ESymbolState.ELIMINATING;
    }
    
    /// <summary>
    /// Unlike FinishEliminate, this destroys the GameObject instead of returning it to the pool.
    /// </summary>
    public void FinshSpiral() {
        isSpiral = false;
        Destroy(this.gameObject);
    }
}
