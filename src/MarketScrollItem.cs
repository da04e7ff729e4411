/*
 * One scroll listing in the market grid. SetItem fills its labels and stores the market entry and
 * three callbacks. The buy button and pointer events pass this GameObject to those callbacks, so
 * the page can read the entry back from this component.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MarketScrollItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Public so the page can read the market entry back after a callback.
    /// </summary>
    public MarketData.MarketItem item;
    [SerializeField]
    private Image itemImage;
    [SerializeField]
    private Text itemName;
    [SerializeField]
    private Text itemPrice;
    [SerializeField]
    private Text itemDesc;
    [SerializeField]
    private Image itemWeaponType;

    private Action<GameObject> buyListener;
    private Action<GameObject> pointerDownListener;
    private Action<GameObject> pointerUpListener;

    public void SetItem(Sprite itemImage, Sprite itemWeaponType, string itemName, int itemPrice, string itemDesc, MarketData.MarketItem item, Action<GameObject> buyListener, Action<GameObject> pointerDownListener, Action<GameObject> pointerUpListener)
    {
        this.itemImage.sprite = itemImage;
        this.itemWeaponType.sprite = itemWeaponType;
        this.itemName.text = itemName;
        // The n0 format groups thousands and drops decimals; 12500 shows as 12,500 under an
        // English culture.
        this.itemPrice.text = String.Format("{0:n0}", itemPrice);
        this.itemDesc.text = itemDesc;
        this.buyListener = buyListener;
        this.pointerDownListener = pointerDownListener;
        this.pointerUpListener = pointerUpListener;
        this.item = item;

        // Runs after the sprite is assigned, because it decides visibility from that sprite.
        ShowItemWeaponType();
    }

    /// <summary>
    /// Show the weapon type icon only when it has a sprite, widening the description otherwise.
    /// </summary>
    private void ShowItemWeaponType()
    {
        if (itemWeaponType.sprite == null)
        {
            itemWeaponType.gameObject.SetActive(false);
            itemDesc.rectTransform.SetWidth(158.0f);
        }
        else
        {
            itemWeaponType.gameObject.SetActive(true);
            itemDesc.rectTransform.SetWidth(108.0f);
        }
    }

    public void ButtonClick_Buy()
    {
        AudioManagementSystem.Instance.Play_UI_Select();

        // The select sound always plays, but a listing whose listener is unset ignores the click.
        if (buyListener != null)
        {
            buyListener(gameObject);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Press and release are forwarded separately, so the page can show the description on
        // press.
        if (pointerDownListener != null)
        {
            pointerDownListener(gameObject);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (pointerUpListener != null)
        {
            pointerUpListener(gameObject);
        }
    }
}
