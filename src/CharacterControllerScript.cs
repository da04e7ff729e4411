/*
 * Loads equipment prefabs from Resources and parents each new instance under a hand holder. For
 * each hand it remembers the weapon's child named Trail so that ShowWeaponTrail can flip those
 * trails later.
 */
using UnityEngine;

public class CharacterControllerScript : MonoBehaviour
{
    public Transform leftWeaponHolderRef;
    public Transform rightWeaponHolderRef;

    Transform weaponTrailL, weaponTrailR;

    public GameObject AttachWeaponToLeftHand(string weaponPrefabPath) {
        GameObject weapon = AttachEquipment(weaponPrefabPath, leftWeaponHolderRef);
        weaponTrailL = weapon.transform.FindChild("Trail");
        return weapon;
    }

    public GameObject AttachWeaponToRightHand(string weaponPrefabPath) {
        GameObject weapon = AttachEquipment(weaponPrefabPath, rightWeaponHolderRef);
        weaponTrailR = weapon.transform.FindChild("Trail");
        return weapon;
    }

    GameObject AttachEquipment(string equipmentPrefabPath, Transform equipmentHolder) {
        GameObject equipmentGo = Instantiate(Resources.Load(equipmentPrefabPath)) as GameObject;
        Transform equipmentTr = equipmentGo.transform;
        equipmentTr.SetParent(equipmentHolder);
        // SetParent keeps the world placement by default, so local position, rotation and scale
        // are reset afterwards to snap the item onto the holder's origin.
        equipmentTr.localPosition = Vector3.zero;
        equipmentTr.localRotation = Quaternion.identity;
        equipmentTr.localScale = Vector3.one;
        return equipmentGo;
    }

    public void ShowWeaponTrail()
    {
        // Flips each stored trail's active state rather than forcing it on. A hand whose weapon
        // had no Trail child holds null and is skipped.
        if (weaponTrailL != null) {
            weaponTrailL.gameObject.SetActive(!weaponTrailL.gameObject.activeSelf);
        }
        if (weaponTrailR != null) {
            weaponTrailR.gameObject.SetActive(!weaponTrailR.gameObject.activeSelf);
        }
    }
}
