/*
 * Shows one market entry: SetItem fills the image, name, price, description and star row and
 * stores two callbacks and the item record. Later the buy button and pointer presses hand this
 * GameObject back to those callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// This class describes an item in a market list, with the image, name, price, description and stars
/// Used for gear, armor, shield, weapons in the in-game market.
/// </summary>
public class MarketGearItem : MonoBehaviour, IPointerDownHandler
{
    public MarketData.MarketItem item;

    [SerializeField] private Image itemImage;
    [SerializeField] private Text itemName;
    [SerializeField] private Text itemPrice;
    [SerializeField] private Text itemDesc;
    [SerializeField] private Transform starContainer;
    [SerializeField] private Transform descriptionPoint;

    private Action<GameObject> buyListener;
    private Action<GameObject> pointerDownListener;

    /// <summary>
    /// Both listeners stay null until this runs, so the buy and press handlers do nothing before
    /// it.
    /// </summary>
    public void SetItem(Sprite itemImage, string itemName, int itemPrice, string itemDesc, int star, MarketData.MarketItem item
        , Action<GameObject> buyListener, Action<GameObject> pointerDownListener)
    {
        this.itemImage.sprite = itemImage;
        this.itemName.text = itemName;
        // The n0 format adds group separators and no decimals, so 12500 shows as 12,500 under a
        // culture that uses commas.
        this.itemPrice.text = string.Format("{0:n0}", itemPrice);
        this.itemDesc.text = itemDesc;
        
        // One child is enabled per star, in child order: with star 3 and five children the first
        // three show and the last two hide. Zero or a negative count hides all of them.
        foreach (Transform child in starContainer)
        {
            child.gameObject.SetActive(star > 0);
            star -= 1;
        }

        this.buyListener = buyListener;
        this.pointerDownListener = pointerDownListener;
        this.item = item;
    }

    public void ButtonClick_Buy()
    {
        // The select sound plays even when no buy listener is set.
        AudioManagementSystem.Instance.Play_UI_Select();
        if (this.buyListener != null)
        {
            this.buyListener(this.gameObject);
        }
    }

    public Vector3 GetDescriptionPosition()
    {
        return this.descriptionPoint.transform.position;
    }

    public void OnPointerDown(PointerEventData eventData)
    {        
        if (this.pointerDownListener != null)
        {
            this.pointerDownListener(this.gameObject);
        }
    }
}
