/*
 * Builds a random wall-tile sequence for a dungeon from data loaded from Resources.
 * InitWallTileSequence makes 20 groups: each group picks one tile type from the type chances with
 * DiceRoll.Dice, then picks 10 tiles from that type's own chances. GetWallTile later returns a
 * random tile from the group chosen by index. GetWallTileData stores the last loaded asset in
 * dungeonType, which GetFloorPrefab and GetDungeonRoomSize read, so a load must happen first. With
 * no tile types, wallTileList stays empty.
 */
using UnityEngine;
using Galretix.Framework.Util;
using System.Collections.Generic;
using System.Linq;

public class WallTileManager : Singleton<WallTileManager>
{
    private WallTileData dungeonType;

    private string wallTileName;
    private List<WallTileData.WallTile> tileList = new List<WallTileData.WallTile>();
    private List<List<WallTileData.WallTile>> wallTileList = new List<List<WallTileData.WallTile>>();

    /// <summary>
    /// Forwards to the Singleton base Awake, which this Awake would otherwise hide.
    /// </summary>
    private void Awake()
    {
        base.Awake();
    }

    public void InitWallTileSequence(int id)
    {
        List<KeyValuePair<string, float>> tempWallTileDictionary = new List<KeyValuePair<string, float>>();
        List<KeyValuePair<string, float>> wallTileGroup = InitWallTileGroup(id);

        wallTileList = new List<List<WallTileData.WallTile>>();

        if (wallTileGroup.Count != 0)
        {
            for (int i = 0; i < 20; i++)
            {
                List<WallTileData.WallTile> tempWallTileList = new List<WallTileData.WallTile>();
                int index = DiceRoll.Dice(wallTileGroup);
                // Also overwrites the shared tileList, so the tile indices drawn below refer to
                // the chosen type's tiles.
                tempWallTileDictionary = InitWallTileDictionary(id, index);

                for (int j = 0; j < 10; j++)
                {
                    int tileIndex = DiceRoll.Dice(tempWallTileDictionary);
                    tempWallTileList.Add(tileList[tileIndex]);
                }

                wallTileList.Add(tempWallTileList);
            }
        }
    }

    private List<KeyValuePair<string, float>> InitWallTileGroup(int id)
    {
        List<KeyValuePair<string, float>> wallTileGroup = new List<KeyValuePair<string, float>>();

        List<WallTileData.WallTileType> wallTileType = GetWallTileData(id).wallTileType;

        if (wallTileType != null)
        {
            for (int i = 0; i < wallTileType.Count; i++)
            {
                // The chance is stored as a float, the value type of the list passed to
                // DiceRoll.Dice.
                wallTileGroup.Add(new KeyValuePair<string, float>(wallTileType[i].name, (float)wallTileType[i].wallChance));
            }
        }

        return wallTileGroup;
    }

    private List<KeyValuePair<string, float>> InitWallTileDictionary(int id, int index)
    {
        List<KeyValuePair<string, float>> wallTileDictionary = new List<KeyValuePair<string, float>>();

        tileList = GetWallTileData(id).wallTileType[index].wallTile;

        if (tileList != null)
        {
            for (int i = 0; i < tileList.Count; i++)
            {
                wallTileDictionary.Add(new KeyValuePair<string, float>(tileList[i].name, (float)tileList[i].wallTileChance));
            }

            return wallTileDictionary;
        }

        // null when the chosen type has no tile list.
        return null;
    }

    public WallTileData GetWallTileData(int id)
    {
        // Assigns and returns in one step, so every lookup replaces dungeonType; e.g. id 2 loads
        // Data/Environments/Dungeon2.
        return dungeonType = Resources.Load<WallTileData>("Data/Environments/Dungeon" + id);
    }

    public List<List<WallTileData.WallTile>> GetWallTileList()
    {
        return wallTileList;
    }

    public WallTileData.WallTile GetWallTile(int index)
    {
        // The index wraps around the groups, e.g. with 20 groups index 23 uses group 3; the tile
        // within it is random on each call.
        int currentListIndex = index % wallTileList.Count;
        int currentTileIndex = UnityEngine.Random.Range(0, wallTileList[currentListIndex].Count);

        return wallTileList[currentListIndex][currentTileIndex];
    }

	public string GetFloorPrefab()
	{
		return dungeonType.floorPrefab;
	}

	public Vector2 GetDungeonRoomSize()
	{
		return dungeonType.roomSize;
	}
}
