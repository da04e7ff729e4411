/*
 * Unity asset describing one room layout: room size, floor prefab, wall tile types with chance
 * values, and props placed at random or at custom positions. The nested classes are plain
 * serializable records with no behavior.
 */
using UnityEngine;
using System.Collections.Generic;


public class WallTileData : ScriptableObject {

    /// <summary>
    /// Serializable so Unity can store and edit lists of these nested records inside the asset.
    /// </summary>
    [System.Serializable]
    public class WallTileType
    {
        public string name;
        public int wallChance;
        public List<WallTile> wallTile;
    }

    [System.Serializable]
    public class WallTile
    {
        public string name;
        public bool fence;
        public int wallTileChance;
    }

    [System.Serializable]
    public class PropsType
    {
        public string name;
        public List<Props> propsList;
    }

    [System.Serializable]
    public class Props
    {
        public string name;
        public int id;
        public Vector2 unitSize;
        public int chance;
        public int displayAmount;

        public bool onWall;
        public bool isBlock;
        public bool isPenetrable;
    }

    [System.Serializable]
    public class CustomPropsPos
    {
        public int id;
        public Vector2 position;
        public int amount;
        public bool random;
        public int randomPosMin;
        public int randomPosMax;
    }

    /// <summary>
    /// This public field hides the name property inherited from UnityEngine.Object, so code reading
    /// name through a WallTileData reference gets the field.
    /// </summary>
    public string name;
    public int id;
    public string floorPrefab;
    public Vector2 roomSize;
    public List<WallTileType> wallTileType;
    public int propsPercetage;
    public int wallPropsPercetage;
    public string propPath;
    public List<Props> propsList;
    public List<CustomPropsPos> customPropsList;	  	
	
}
