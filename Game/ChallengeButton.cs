/*
 * Drives one challenge tower button in a menu. It looks up a fixed set of named child objects,
 * shows or hides them by state, and fills in its texts from localized strings. Awake must run
 * before Initialize, which caches the children and their rest scale and rotation. SetNumber then
 * reads the player's star total and the saved play state of challenge n, and picks a state through
 * SetState. Selection responds only in the AVAILABLE and WON states, where the number child gets a
 * punch animation that starts from its cached pose.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;

[Serializable]
public class ChallengeButton : PunchOnSelectButton {
    public ChallengeButtonState towerButtonState = ChallengeButtonState.AVAILABLE;
    /// <summary>
    /// Each name is looked up with Transform.Find in Initialize. The order must match TowerElement,
    /// because each enum value indexes this array and the four parallel arrays below, all sized 11.
    /// </summary>
    private String[] towerElementName = new String[] {"Tower", "Tower_Disabled", "Flag", "Number", "Star", "Star_Empty", "Lock_Star", "Lock_Star_Empty", "Challenge_Name", "Challenge_Desc", "Required_Stars"};
    private UnityEngine.Renderer[] towerElementRenderer = new UnityEngine.Renderer[11];
    private Transform[] towerElementTrans = new Transform[11];
    private Vector3[] towerElementInitScale = new Vector3[11];
    private Vector3[] towerElementInitLocalEuler = new Vector3[11];
    [Serializable]
    public enum ChallengeButtonState {  
        NOT_AVAILABLE,
        LOCKED,
        AVAILABLE,
        PLAYED,
        WON,
        COUNT
    };
    [Serializable]
    public enum TowerElement {
        TOWER,
        DISABLED_TOWER,
        FLAG,
        NUMBER,
        STAR,
        STAR_SOCKET,
        LOCK_STAR,
        LOCK_STAR_SOCKET,
        CHALLENGE_NAME,
        CHALLENGE_DESC,
        REQUIRED_STARS,
        COUNT
    };
    private Transform trans;
    private TextMesh number;
    private TextMesh challengeName;
    private TextMesh challengeDesc;
    private TextMesh requiredStars;
    private float maxChallengeCharSize;
    private float maxChallengeDescCharSize;
    private Vector3 challengeDescInitPos;
    
	/// <summary>
	/// Caches the transform so Initialize can search its children; Initialize depends on this
	/// having run first.
	/// </summary>
	virtual public void Awake() {
		trans = transform;
	}
	
	/// <summary>
	/// Children that are not found leave null entries, which ShowElement tolerates. The four text
	/// children are passed through ConstData's font override, and the character sizes read here are
	/// kept as the maximums that SetNumber hands to TextWrapper.
	/// </summary>
	virtual public void Initialize() {
		for (int i = 0; i < towerElementName.Length; i++) {
            towerElementTrans[i] = trans.Find(towerElementName[i]);
            // A Unity object converts to bool, so this skips children that were not found.
            if (towerElementTrans[i]) {
                towerElementInitScale[i] = towerElementTrans[i].localScale;
                towerElementInitLocalEuler[i] = towerElementTrans[i].localEulerAngles;
                towerElementRenderer[i] = towerElementTrans[i].gameObject.GetComponent(typeof(Renderer)) as Renderer;
            }
        }
        number = ConstData.instance.OverrideFont(towerElementTrans[(int)TowerElement.NUMBER].gameObject.GetComponentInChildren(typeof(TextMesh)) as TextMesh);
        challengeName = ConstData.instance.OverrideFont(towerElementTrans[(int)TowerElement.CHALLENGE_NAME].gameObject.GetComponentInChildren(typeof(TextMesh)) as TextMesh);
        challengeDesc = ConstData.instance.OverrideFont(towerElementTrans[(int)TowerElement.CHALLENGE_DESC].gameObject.GetComponentInChildren(typeof(TextMesh)) as TextMesh);
        requiredStars = ConstData.instance.OverrideFont(towerElementTrans[(int)TowerElement.REQUIRED_STARS].gameObject.GetComponentInChildren(typeof(TextMesh)) as TextMesh);
        maxChallengeCharSize = challengeName.characterSize;
        maxChallengeDescCharSize = challengeDesc.characterSize;
        challengeDescInitPos = challengeDesc.transform.localPosition;
	}
	
	/// <summary>
	/// Stores the state and toggles child visibility. NOT_AVAILABLE disables the button and hides
	/// every graphic except the texts. LOCKED shows the disabled tower, number and lock stars.
	/// AVAILABLE and PLAYED show the tower, number and empty star socket. WON adds the flag and the
	/// filled star. Any other value only changes towerButtonState.
	/// </summary>
	virtual public void SetState(ChallengeButtonState state) {
        towerButtonState = state;
        switch (towerButtonState) {
            case ChallengeButtonState.NOT_AVAILABLE:
                SetEnabled(false);
                ShowTower(false);
                ShowDisabledTower(false);
                ShowNumber(false);
                ShowFlag(false);
                ShowLockStars(false);
                ShowStar(false, false);
                ShowTex(true);
                break;
            case ChallengeButtonState.LOCKED:
                SetEnabled(true);
                ShowTower(false);
                ShowDisabledTower(true);
                ShowNumber(true);
                ShowFlag(false);
                ShowLockStars(true);
                ShowStar(false, false);
                ShowTex(true);
                break;
            case ChallengeButtonState.AVAILABLE:
            case ChallengeButtonState.PLAYED:
                SetEnabled(true);
                ShowTower(true);
                ShowDisabledTower(false);
                ShowNumber(true);
                EnableTower(true);
                ShowFlag(false);
                ShowLockStars(false);
                ShowStar(true, false);
                ShowTex(true);
                break;
            case ChallengeButtonState.WON:
                SetEnabled(true);
                ShowTower(true);
                ShowDisabledTower(false);
                ShowNumber(true);
                EnableTower(true);
                ShowFlag(true);
                ShowLockStars(false);
                ShowStar(true, true);
                ShowTex(true);
                break;
            default:
                break;
        }
    }
	/// <summary>
	/// An element whose child was not found in Initialize is silently ignored.
	/// </summary>
	virtual public void ShowElement(TowerElement elem, bool b) {
        if (towerElementTrans[(int)elem])
            towerElementTrans[(int)elem].gameObject.SetActive(b);
    }
	virtual public void ShowTex(bool b) {
        ShowElement(TowerElement.CHALLENGE_NAME, b);
        ShowElement(TowerElement.CHALLENGE_DESC, b);
    }
	virtual public void ShowTower(bool b){ ShowElement(TowerElement.TOWER, b);}
	virtual public void ShowDisabledTower(bool b) { ShowElement(TowerElement.DISABLED_TOWER, b); }
	virtual public void EnableTower(bool b) { }
	virtual public void ShowNumber(bool b) { ShowElement(TowerElement.NUMBER, b); }
    virtual public void ShowFlag(bool b) { ShowElement(TowerElement.FLAG, b); }
    virtual public void ShowLockStars(bool b) {
        ShowElement(TowerElement.LOCK_STAR_SOCKET, b);
        ShowElement(TowerElement.LOCK_STAR, b);
        ShowElement(TowerElement.REQUIRED_STARS, b);
    }
    virtual public void ShowStar(bool bSocket, bool bStar) {
        ShowElement(TowerElement.STAR_SOCKET, bSocket);
        ShowElement(TowerElement.STAR, bStar);
    }
	/// <summary>
	/// n is 1-based, and the challenge data and saved play state are indexed with n - 1. For n = 3
	/// the name key is "#CHALLENGE_03_NAME", because the "00" format pads to two digits.
	/// </summary>
	virtual public void SetNumber(int n){
        param = n - 1;
        number.text = n.ToString();
        int starCount = SaveData.instance.CurrentProfile().ComputeStarCount();
        int minStars = ConstData.instance.challengeData[param].minStars;
        challengeName.text = LocMgr.GetText("#CHALLENGE_" + n.ToString("00") + "_NAME");
        // Worked case: starCount 7 and minStars 10 show "7/10", lock the button and format
        // NOT_ENOUGH_STARS with 3. When exactly one star is missing, the ONE_STAR_LEFT text is
        // used instead.
        if (starCount < minStars) {
            requiredStars.text = starCount.ToString() + "/" + minStars.ToString();
            SetState(ChallengeButtonState.LOCKED);
            int diff = minStars - starCount;
            challengeDesc.text = diff == 1 ? LocMgr.GetText("#ONE_STAR_LEFT") : string.Format(LocMgr.GetText("#NOT_ENOUGH_STARS"), diff);
        } else {
            challengeDesc.text = LocMgr.GetText("#CHALLENGE_" + n.ToString("00") + "_DESC");
            Profile.PlayState playState = SaveData.instance.CurrentProfile().challenge[param];
            // Maps the saved play state onto the button state one to one; any unlisted value falls
            // back to LOCKED.
            switch (playState) {
                case Profile.PlayState.AVAILABLE:
                    SetState(ChallengeButtonState.AVAILABLE);
                    break;
                case Profile.PlayState.PLAYED:
                    SetState(ChallengeButtonState.PLAYED);
                    break;
                case Profile.PlayState.WON:
                    SetState(ChallengeButtonState.WON);
                    break;
                case Profile.PlayState.NOT_AVAILABLE:
                    SetState(ChallengeButtonState.NOT_AVAILABLE);
                    break;
                default:
                    SetState(ChallengeButtonState.LOCKED);
                    break;
            }
        }
        // Runs after both texts are set, so wrapping sees the final strings. Each call passes the
        // size cached in Initialize as its upper bound.
        TextWrapper.WrapCharSize(challengeName, 530.0f, maxChallengeCharSize);
        TextWrapper.WrapCharSize(challengeDesc, 530.0f, maxChallengeDescCharSize, 3);
    }
	/// <summary>
	/// Buttons in the PLAYED, LOCKED or NOT_AVAILABLE state ignore selection.
	/// </summary>
	override public void OnSelect() {
        switch (towerButtonState) {
            case ChallengeButtonState.AVAILABLE:
            case ChallengeButtonState.WON:
                DoOnSelect();
                break;
            default:
                break;
        }
    }

	/// <summary>
	/// Restores the scale and rotation recorded in Initialize before PunchEx runs, so a punch
	/// started while an earlier one is mid-way begins from the rest pose.
	/// </summary>
	virtual public void Punch(TowerElement elem) {
		towerElementTrans[(int)elem].localScale = towerElementInitScale[(int)elem];
        towerElementTrans[(int)elem].localEulerAngles = towerElementInitLocalEuler[(int)elem];
        PunchEx(towerElementTrans[(int)elem].gameObject);
	}

	virtual public void DoOnSelect() {
        Punch(TowerElement.NUMBER);
	}
}
