/*
 * Shows a popup describing one item and keeps it inside given screen bounds. ShowItemInfo marks
 * the popup active, writes the name and clears the description. It then hands the item to
 * GenerateItem for equipment (stat lines, rarity stars, repair and sell buttons, height resize) or
 * to GenerateSkillScroll for skill scrolls (level, behavior, cooldown, learn button). Last, it
 * places the box at the requested point and mirrors or shifts it if a corner leaves the bounds.
 * Awake caches the transform, the box's starting position and each button label's original color,
 * which the later methods rely on; HideItemInfo clears the selection and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemInfoBox : MonoBehaviour 
{   
    public Transform itemStarList;
    public Image itemImageRef;
    public Text itemNameRef;
    public Text itemLevelRef;
    public Text itemDescriptionRef;
    public RectTransform infoBoxRectRef;
    public Vector2 positionOffset;
    public RectTransform arrowRectRef;    
    public Transform cornerPointRef;
    public Button repairButton;
    public Button learnButton;
    public Button sellButton;
    public Color disabledTextColor;

    private GameObject thisGameObject;
    private Transform thisTransform;
    private Item selectedItem;
    private bool isShowingInfo;
    /// <summary>
    /// Starting anchored positions of the box and its arrow; ShowItemInfo restores them on every
    /// call before deciding whether to mirror.
    /// </summary>
    private Vector2 infoBoxOriginalPos;
    private Vector2 arrowOriginalPos;
    private Text repairText;
    private Text learnText;
    private Text sellText;
    /// <summary>
    /// Label colors as authored, restored whenever a button becomes interactable again after being
    /// shown with disabledTextColor.
    /// </summary>
    private Color repairTextColor;
    private Color learnTextColor;
    private Color sellTextColor;

    void Awake()
    {
        thisGameObject = gameObject;
        thisTransform = transform;
        isShowingInfo = false;

        infoBoxOriginalPos = infoBoxRectRef.anchoredPosition;
        arrowOriginalPos = new Vector2(-14.5f, 7f);

        // Each button is optional; when present, its label is found through a child named Text and
        // that label's starting color is kept.
        if(repairButton != null)
        {
            repairText = repairButton.transform.FindChild("Text").GetComponent<Text>();
            repairTextColor = repairText.color;
        }
        if(learnButton != null)
        {
            learnText = learnButton.transform.FindChild("Text").GetComponent<Text>();
            learnTextColor = learnText.color;
        }
        if(sellButton != null)
        {
            sellText = sellButton.transform.FindChild("Text").GetComponent<Text>();
            sellTextColor = sellText.color;
        }
    }

    /// <summary>
    /// infoPos is a world position, minPosX and maxPosY are world-space bounds, and hasButtons only
    /// changes the height chosen for equipment. Content is filled in before positioning, so the
    /// corner check sees the resized box.
    /// </summary>
    public void ShowItemInfo(Vector3 infoPos, Item _selectedItem, float minPosX, float maxPosY, bool hasButtons)
    {
        isShowingInfo = true;
        selectedItem = _selectedItem;

        thisGameObject.SetActive(true);       

        itemNameRef.text = _selectedItem.GetItemName();
        // Cleared here because both generators only append to it with +=.
        itemDescriptionRef.text = string.Empty;

        // The two checks are independent; an item of neither type is shown with its name and an
        // empty description.
        if (_selectedItem is EquitableItem)
        {
            GenerateItem(_selectedItem as EquitableItem, hasButtons);
        }            
        if (_selectedItem is SkillScroll)
        {
            GenerateSkillScroll(_selectedItem as SkillScroll);
        }

        thisTransform.position = infoPos;
        thisTransform.localPosition += new Vector3(positionOffset.x, positionOffset.y, 0);

        // reset to original positions/scaling
        infoBoxRectRef.anchoredPosition = infoBoxOriginalPos;
        // The arrow's scale is reset too, since an earlier call may have left it mirrored.
        arrowRectRef.anchoredPosition = arrowOriginalPos;
        arrowRectRef.localScale = Vector3.one;

        // check info box corner whether out of bound, fix it accordingly. 
        // default bottom left, so need to check topleft, topright and bottomright
        if(cornerPointRef.position.x < minPosX)
        {
            // Left edge crossed: the box and arrow move to the other side by negating their x,
            // e.g. an anchored x of 120 becomes -120, and the arrow image is flipped with scale x
            // = -1.
            infoBoxRectRef.anchoredPosition = new Vector2(-infoBoxOriginalPos.x, infoBoxOriginalPos.y);
            arrowRectRef.anchoredPosition = new Vector2(-arrowOriginalPos.x, arrowOriginalPos.y);
            arrowRectRef.localScale = new Vector3(-1f, 1f, 1f);
        }        
        if(cornerPointRef.position.y > maxPosY)
        {            
            // Top edge crossed: the box moves down by exactly the overshoot, e.g. a corner at y
            // 540 against maxPosY 500 moves it down 40.
            infoBoxRectRef.position = new Vector3(infoBoxRectRef.position.x, 
                                                  infoBoxRectRef.position.y - (cornerPointRef.position.y - maxPosY), 
                                                  infoBoxRectRef.position.z);            
        }	
    }

    void GenerateItem(EquitableItem _equippableItem, bool hasButtons)
    {
        // Counts the stat lines written, which drives the final box height.
        int lineCount = 0;

        // icon
        if (itemImageRef != null)
        {
            itemImageRef.sprite = Resources.Load<Sprite>(_equippableItem.GetInfo().GetIconPath());
        }

        // level
        if (itemLevelRef != null)
        {
            // The level label is used only by skill scrolls, so it is hidden here.
            itemLevelRef.gameObject.SetActive(false);
        }

        // stars
        if (itemStarList != null)
        {
            // The rarity enum's integer value picks how many stars show: children 0 through rarity
            // inclusive are enabled, so rarity 0 shows one star and rarity 2 shows three.
            int rarity = (int)_equippableItem.GetInfo().GetItemRarity();
            itemStarList.gameObject.SetActive(true);

            for(int i = 0; i< itemStarList.childCount ; i++)
            {
                if( i <= rarity)
                {
                    itemStarList.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    itemStarList.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        // Each stat below is written only when positive; zero or negative stats get no line and
        // add no height.
        int hp = _equippableItem.GetEquitableItemStats().GetHitpoint();
        if (hp > 0)
        {
            itemDescriptionRef.text += "Hitpoint + " + hp + "\n";

            lineCount++;
        }
                
        int ap = _equippableItem.GetEquitableItemStats().GetActionPoint();
        if (ap > 0)
        {
            itemDescriptionRef.text += "Action + " + ap + "\n";

            lineCount++;
        }

        int damage = _equippableItem.GetEquitableItemStats().GetAttackDamage();
        if (damage > 0)
        {
            itemDescriptionRef.text += "Damage + " + damage + "\n";

            lineCount++;
        }

        int defense = _equippableItem.GetEquitableItemStats().GetDefense();
        if (defense > 0)
        {
            itemDescriptionRef.text += "Defence + " + defense + "\n";

            lineCount++;
        }

        int hit = _equippableItem.GetEquitableItemStats().GetHit();
        if (hit > 0)
        {
            itemDescriptionRef.text += "Hit + " + hit + "\n";

            lineCount++;
        }

        int dodge = _equippableItem.GetEquitableItemStats().GetDodge();
        if (dodge > 0)
        {
            itemDescriptionRef.text += "Dodge + " + dodge + "\n";

            lineCount++;
        }

        int critical = _equippableItem.GetEquitableItemStats().GetCritical();
        if (critical > 0)
        {
            itemDescriptionRef.text += "Critical + " + critical + "\n";

            lineCount++;
        }

        int block = _equippableItem.GetEquitableItemStats().GetBlock();
        if (block > 0)
        {
            itemDescriptionRef.text += "Block + " + block + "\n";

            lineCount++;
        }

        int range = _equippableItem.GetEquitableItemStats().GetAttackRange();
        if (range > 0)
        {
            itemDescriptionRef.text += "Range + " + range + "\n";

            lineCount++;
        }

        // repair button
        if (repairButton != null)
        {
            // Repair is offered only while current durability is below the item's maximum.
            repairButton.interactable =  (_equippableItem.CurrentDurability < _equippableItem.GetDurability()) ?
                    true : false;

            repairText.color = repairButton.interactable ? repairTextColor : disabledTextColor;
        }


        // sell button
        if (sellButton != null)
        {
            // Selling is disabled when the item's id appears in the player's equipment id list.
            sellButton.interactable =  !PlayerManager.Instance.GetAllPlayerEquipmentIdList().Contains(_equippableItem.GetNewItemId()) ?
                    true : false;

            sellText.color = sellButton.interactable ? sellTextColor : disabledTextColor;
        }

        // durability
        itemDescriptionRef.text += "Durability: " + _equippableItem.CurrentDurability;

        // modify background size       
        float buttonHeightOffset;
        if(hasButtons)
        {
            buttonHeightOffset = 220f;
        }
        else
        {
            buttonHeightOffset = 90f;
        }

        // Height is 25.5 per stat line plus a fixed base, e.g. three stat lines with buttons give
        // 3 × 25.5 + 220 = 296.5.
        infoBoxRectRef.SetHeight(lineCount * 25.5f + buttonHeightOffset);
    }

    /// <summary>
    /// Replaces the name set by ShowItemInfo with the skill's name and fills the level, behavior,
    /// scroll text and cooldown; unlike GenerateItem it does not resize the box, so the box keeps
    /// its current height.
    /// </summary>
    void GenerateSkillScroll(SkillScroll _skillScroll)
    {
        Skill.SkillInfo skillInfo = SkillManager.Instance.GetSkillInfo(_skillScroll.GetSkillScrollId());
        int skillLevel = _skillScroll.GetSkillScrollLevel();

        // icon
        if (itemImageRef != null)
        {
            itemImageRef.sprite = Resources.Load<Sprite>(skillInfo.GetIconPath());
        }

        // title
        if(itemNameRef != null)
        {
            itemNameRef.text = skillInfo.GetSkillName();
        }

        // disable star list for skill scrolls
        if (itemStarList != null)
        {
            itemStarList.gameObject.SetActive(false);
        }

        // level
        if (itemLevelRef != null)
        {
            itemLevelRef.gameObject.SetActive(true);
            itemLevelRef.text = "Level " + skillLevel.ToString();
        }
            
        // desc
        if (itemDescriptionRef != null)
        {
            itemDescriptionRef.text += "Behavior : <color=white>" + skillInfo.GetSkillType().ToString() + "</color>\n";
            itemDescriptionRef.text += "\n" + skillInfo.GetScrollDescription() + "\n";
            // Cooldown is read from the upgradeable data for this scroll's level.
            itemDescriptionRef.text += "\nCooldown : " + skillInfo.GetUpgradeableData(skillLevel).cooldown + " turns";
        }

        // learn button
        if (learnButton != null)
        {
            // Check to see if already learnt
            learnButton.interactable =  !PlayerManager.Instance.IsLearnedSkill(skillInfo.GetSkillId()) ?
                true : false;

            learnText.color = learnButton.interactable ? learnTextColor : disabledTextColor;
        }      

    }

    public void HideItemInfo()
    {
        // After this, GetSelectedItem returns null until the next ShowItemInfo.
        selectedItem = null;
        thisGameObject.SetActive(false);
        isShowingInfo = false;
    }

    public bool GetIsShowingInfo()
    {
        return isShowingInfo;
    }

    public Item GetSelectedItem()
    {
        return selectedItem;
    }
}
