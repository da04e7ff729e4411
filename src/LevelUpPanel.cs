/*
 * Builds a level-up popup. Start calls InitStatue, which looks up child UI elements by name, fills
 * in the level and experience text, and shows the stats of the level below with animated gains. It
 * then shows the portrait for the selected character and spins the glow forever, and any key press
 * destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Galretix.Framework.Util;

public class LevelUpPanel : MonoBehaviour
{
    /// <summary>
    /// Must hold children named DamageValue, DefenseValue and so on, plus the matching Plus texts;
    /// bar must hold LevelText and ExpText. A missing child makes the lookup throw.
    /// </summary>
    public Transform stats;
    public Transform bar;
    public GameObject glow;

    GameObject crimson;
    GameObject scarlet;
    Text playerLevelText;
    Text playerExperinceText;
    Text damageStatueText;
    Text damageBonusStatueText;
    Text defenseStatueText;
    Text defenseBonusStatueText;
    Text dodgeStatueText;
    Text dodgeBonusStatueText;
    Text criticalStatueText;
    Text criticalBonusStatueText;
    Text blockStatueText;
    Text blockBonusStatueText;
    Text hitStatueText;
    Text hitBonusStatueText;

    // Use this for initialization
    void Start()
    {

        // Must run before the SetActive calls below, because it assigns crimson and scarlet.
        InitStatue();

        // 캐릭터 구분에 따라
        if (PlayerManager.Instance.GetCurrentSelectedCharacterId() == PlayerManager.MALE_CHARACTER_ID)
        {
            // Only one portrait is activated; the other keeps its prefab state.
            crimson.SetActive(true);
        }
        else
        {
            scarlet.SetActive(true);
        }

        // Turns 360 degrees every 10 seconds, and setLoopClamp restarts each cycle so the rotation
        // never ends.
        LeanTween.rotateAroundLocal(glow, Vector3.back, 360.0f, 10.0f).setLoopClamp();
    }

    // Update is called once per frame
    void Update()
    {
        // 버튼을 누르면...
        if (Input.anyKeyDown)
        {
            // Input.anyKeyDown also counts mouse buttons, so a click closes the panel too.
            Destroy(gameObject);
        }
    }

    // 현재 능력치, 캐릭터 레벨 갱신
    public void InitStatue()
    {
        scarlet = transform.FindChild("Scarlet").gameObject;
        crimson = transform.FindChild("Crimson").gameObject;
        // 캐릭터의 현재 레벨
        playerLevelText = bar.FindChild("LevelText").GetComponent<Text>();
        // 캐릭터의 현재 경험치 수치
        playerExperinceText = bar.FindChild("ExpText").GetComponent<Text>();

        damageStatueText = stats.FindChild("DamageValue").GetComponent<Text>();
        defenseStatueText = stats.FindChild("DefenseValue").GetComponent<Text>();
        dodgeStatueText = stats.FindChild("DodgeValue").GetComponent<Text>();
        criticalStatueText = stats.FindChild("CriticalValue").GetComponent<Text>();
        blockStatueText = stats.FindChild("BlockValue").GetComponent<Text>();
        hitStatueText = stats.FindChild("HitValue").GetComponent<Text>();

        damageBonusStatueText = stats.FindChild("DamagePlus").GetComponent<Text>();
        // Bonus texts are cleared so nothing shows before their tweens begin.
        damageBonusStatueText.text = string.Empty;
        defenseBonusStatueText = stats.FindChild("DefensePlus").GetComponent<Text>();
        defenseBonusStatueText.text = string.Empty;
        dodgeBonusStatueText = stats.FindChild("DodgePlus").GetComponent<Text>();
        dodgeBonusStatueText.text = string.Empty;
        criticalBonusStatueText = stats.FindChild("CriticalPlus").GetComponent<Text>();
        criticalBonusStatueText.text = string.Empty;
        blockBonusStatueText = stats.FindChild("BlockPlus").GetComponent<Text>();
        blockBonusStatueText.text = string.Empty;
        hitBonusStatueText = stats.FindChild("HitPlus").GetComponent<Text>();
        hitBonusStatueText.text = string.Empty;


        Character.CharacterStatus playerStatue = PlayerManager.Instance.GetCurrentCharacterStatus();

        // With no status, the values keep their prefab text and the bonuses stay blank.
        if (playerStatue != null)
        {
            // nextStats comes from the call without a level, and currentStats from level minus
            // one. Their difference is the gain shown per stat: with attack 120 and 110, the bonus
            // counts from 0 to 10.
            var nextStats = playerStatue.GetCurrentCharacterStats();
            var currentStats = playerStatue.GetCurrentCharacterStats(playerStatue.GetCharacterLevel() - 1);

            playerLevelText.text = playerStatue.GetCharacterLevel().ToString();
            playerExperinceText.text = playerStatue.GetCurrentExperience().ToString() + " / " + playerStatue.GetMaxExperience().ToString();

            ShowProgresslyIncrease(damageBonusStatueText, nextStats.GetAttackDamage() - currentStats.GetAttackDamage());
            ShowProgresslyIncrease(defenseBonusStatueText, nextStats.GetDefense() - currentStats.GetDefense());
            ShowProgresslyIncrease(dodgeBonusStatueText, nextStats.GetDodge() - currentStats.GetDodge());
            ShowProgresslyIncrease(criticalBonusStatueText, nextStats.GetCritical() - currentStats.GetCritical());
            ShowProgresslyIncrease(blockBonusStatueText, nextStats.GetBlock() - currentStats.GetBlock());
            ShowProgresslyIncrease(hitBonusStatueText, nextStats.GetHit() - currentStats.GetHit());


            // Base values show the lower level, so base plus bonus equals nextStats.
            damageStatueText.text = currentStats.GetAttackDamage().ToString();
            defenseStatueText.text = currentStats.GetDefense().ToString();
            dodgeStatueText.text = currentStats.GetDodge().ToString();
            criticalStatueText.text = currentStats.GetCritical().ToString();
            blockStatueText.text = currentStats.GetBlock().ToString();
            hitStatueText.text = currentStats.GetHit().ToString();
        }
    }

    private void ShowProgresslyIncrease(Text textObj, float data)
    {
        // Tweens from 0 to data over 0.5 seconds, tied to this gameObject.
        LeanTween.value(gameObject, 0.0f, data, 0.5f).setOnUpdate((float val) =>
        {
            // Each update floors the value, so a gain of 2.5 shows 0, 1 and then 2, and -0.5 shows
            // -1.
            textObj.text = Mathf.FloorToInt(val).ToString();
        });
    }
}
