/*
 * Lists the player's skill scrolls whose skills are not yet learned. It builds one ScrollPanel per
 * skill inside a scrollable container that is resized to fit them. RefreshPage clears and rebuilds
 * everything, both on Start and after LearnSkill. Panels call back into the page to change the
 * selection, store the selected skill id and fill the shared name and description texts. The
 * stored id lets a rebuild reselect the same skill.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Galretix.Framework.Util;

public class ScrollPage : MonoBehaviour {

    public ScrollRect scrollRectRef;
    public Transform availableScrollListRef;
    public GameObject scrollPanelRef;
    public Text scrollNameRef;
    public Text scrollDescriptionRef;

    private List<Skill.SkillInfo> skillInfoList;
    private List<ScrollPanel> scrollPanelList;
    private ScrollPanel selectedScrollPanel;
    /// <summary>
    /// Zero means no skill is selected; RefreshPage reselects the panel whose skill id matches this
    /// value.
    /// </summary>
    private uint selectedSkillId;

    private RectTransform availableScrollListTransform;
    private float minListHeight;
    public float itemHeight = 130f;
    public float listOffset = 20f;
    

    private void Awake() {
        scrollPanelList = new List<ScrollPanel>();
        selectedScrollPanel = null;
        availableScrollListTransform = availableScrollListRef.GetComponent<RectTransform>();
        // Taken before any resize, so the list never becomes shorter than its designed height.
        minListHeight = availableScrollListTransform.GetHeight();
    }
	
	private void Start () {
        RefreshPage();
		//Top position
        scrollRectRef.verticalNormalizedPosition = 1f;
	}

    public void RefreshPage() {
        UpdateDescription(string.Empty,"No skill selected.");
        
        //Clear old stuffs
        foreach (ScrollPanel scrollPanel in scrollPanelList) {
            Destroy(scrollPanel.gameObject);
        }
        scrollPanelList.Clear();
        
        
        
        //Get current player skill list
        List<Item> skillScrollList = Singleton<PlayerManager>.Instance.GetSkillScrollIdList();
        skillInfoList = new List<Skill.SkillInfo>();

        foreach (SkillScroll skillScroll in skillScrollList) {
            // Recording the skill as learned before the rebuild is what keeps it out of this list.
            if (!Singleton<PlayerManager>.Instance.IsLearnedSkill (skillScroll.GetSkillScrollId())) {
                skillInfoList.Add(Singleton<SkillManager>.Instance.GetSkillInfo(skillScroll.GetSkillScrollId()));
            }
        }

        //Set AvailableScrollList's height
        float newHeight = itemHeight * skillInfoList.Count + (listOffset * 2f) - 30f;
        if(newHeight < minListHeight) {
            newHeight = minListHeight;
        }

        availableScrollListTransform.SetHeight(newHeight);


        // For a height of 400 this is 200 - 50 - 20 = 130, and each later panel steps down by
        // itemHeight, to 0 and then -130.
        float startY = (newHeight * 0.5f) - 50f - listOffset;


        int i = 0;

        //Instantiate scroll panels
        foreach (Skill.SkillInfo skillInfo in skillInfoList) {
            GameObject scrollPanelObj = (GameObject)Instantiate(scrollPanelRef);
            scrollPanelObj.transform.SetParent(availableScrollListRef);
            // SetParent keeps the world scale by default, so the local scale is reset after
            // reparenting.
            scrollPanelObj.transform.localScale = Vector3.one;
            scrollPanelObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, (startY - (i * itemHeight)), 0f);

            ScrollPanel scrollPanel = scrollPanelObj.GetComponent<ScrollPanel>();
            scrollPanel.SetUp(this, skillInfo);

            // Restores the earlier selection after a rebuild; this also plays the select sound and
            // refreshes the description.
            if (skillInfo.GetSkillId() == selectedSkillId) {
                    scrollPanel.ClickOnSelectButton();
                }

            scrollPanelList.Add(scrollPanel);


            i ++;
        }


    }

    public void UpdateDescription(string scrollName, string scrollDescription) {
        this.scrollNameRef.text = scrollName;
        this.scrollDescriptionRef.text = scrollDescription;
    }

    public void SetSelectedScrollPanel(ScrollPanel selectedPanel) {
        // Deselects the previous panel first; a null argument only removes the old panel's
        // highlight.
        if (selectedScrollPanel != null) {
            selectedScrollPanel.SetIsSelected(false);
        }
        if (selectedPanel != null) {
            selectedScrollPanel = selectedPanel;
            selectedScrollPanel.SetIsSelected(true);
        }
    }

    public ScrollPanel GetSelectedScrollPanel() {
        return this.selectedScrollPanel;
    }

    public void SetSelectedSkillId(uint skillId) {
        this.selectedSkillId = skillId;
    }

    public void SetNoSelectedSkillId() {
        this.selectedSkillId= 0;
    }

    public void LearnSkill (uint skillId) {
        Singleton<PlayerManager>.Instance.AddLearnedSkillData (skillId);
        RefreshPage();
    }

}
