/*
 * Builds a random tile-grid dungeon and turns its cells into Unity scene objects. Init sets the
 * dungeon id and prepares the WallTileManager and PropsManager singletons for it. It then runs
 * Generate, which lays a first room at the grid centre, grows further features off the recorded
 * exits, puts the wall tile data's custom props into every room and, outside Boss and Training
 * modes, scatters wall blocks and traps. Rooms, exits, cells and placed objects live in shared
 * lists that later calls read, so enemy and boss placement, GetDoorInRoom and CreateMap all expect
 * Init to have run. CreateMap turns one cell into scene objects for a given Ground, and
 * RemoveRemovableObject turns placed traps, enemies and bosses back into Floor.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dungeon {

    /// <summary>
    /// Boss and Training maps keep only the first room and get no wall blocks or traps; Boss also
    /// widens every room door to three cells.
    /// </summary>
    public enum Mode { Normal, Hard, Boss, Training } 
    /// <summary>
    /// Judging by where MakeRoom places a room for each value, North lowers y, South raises it,
    /// West lowers x and East raises it. The values 1 to 4 are used directly by range picks and by
    /// the wrap in GetDoorInRoom.
    /// </summary>
    public enum Direction { None, North, South, West, East }
    /// <summary>
    /// The generator here writes Floor, Corridor, Room (a room's outer ring), Wall, ClosedDoor,
    /// Props, Traps, Enemy and Boss; GetTile also reports Unused for empty or off-grid cells.
    /// </summary>
    public enum Tile
    {
        Unused,
        Floor,
        Corridor,
        Room,
        Wall,
        ClosedDoor,
        OpenDoor,

        UpStairs,
        DownStairs,
        SpawnPoint,

        EnemiesSpawn,
        BossSpawn,

        Traps,
        Enemy,
        Props,
        Collectable,
        Boss
    }

    /// <summary>
    /// An exit: a one-cell-thick strip along a room's or corridor's side from which CreateFeature
    /// can branch, holding the owning room index (-1 for corridor exits) and the side it faces. The
    /// one-argument SetRect leaves the changed flag as it was.
    /// </summary>
    public class DoorClass{
        protected int           roomId;
        protected Rect          doorRect;
        protected Direction     direction;
        protected bool          changed;
        public DoorClass(int _id, Rect _rect, Direction _dir){
            roomId = _id;
            doorRect = _rect;
            direction = _dir;
        }

        public int GetRoomId(){
            return roomId;
        }
        public Rect GetRect(){
            return doorRect;
        }
        public Direction GetDirection(){
            return direction;
        }
        public void SetRect(Rect _rect){
            doorRect = _rect;
        }
        public bool ChangedSetting()
        {
            return changed;
        }

        public void SetRect(Rect _rect, bool _changed)
        {
            doorRect = _rect;
            changed = _changed;
        }
    }

    /// <summary>
    /// One grid cell. On Room and Wall cells tileId is the id handed to
    /// WallTileManager.GetWallTile: 1 to 4 for the four ring segments of a room, and 5 upward or a
    /// borrowed 1 to 4 for wall blocks; other cells keep 0. propId is -1 for no prop, and showProp
    /// marks the one cell of a multi-cell prop that spawns its prefab.
    /// </summary>
    public class TileClass{
        protected Tile      tile;
        protected int       roomId;
        protected int       tileId;
        protected int       propId;
        protected bool      showProp;

        public TileClass(Tile _tile, int _roomId, int _tileId, int _propId, bool _showProp) {
			tile = _tile;
			roomId = _roomId;
            tileId = _tileId;
            propId = _propId;
            showProp = _showProp;
		}
        public Tile GetTileType()
        {
            return tile;
        }
        public int GetRoomId()
        {
            return roomId;
        }
        public int GetTileId()
        {
            return tileId;
        }
        public int GetPropId()
        {
            return propId;
        }
        public bool GetShowProp()
        {
            return showProp;
        }
        public void SetTileType(Tile _tile)
        {
            tile = _tile;
        }
        public void SetTileIdType(int _tileId)
        {
            tileId = _tileId;
        }
    }

    /// <summary>
    /// Position and room index of a cell that PlaceObject turned into a trap, enemy or boss, kept
    /// so RemoveRemovableObject can turn it back into Floor.
    /// </summary>
    public class RemovableObject
    {
        public RemovableObject(int _x, int _y, int _room)
        {
            x = _x;
            y = _y;
            room = _room;
        }
        public int GetX()
        {
            return x;
        }
        public int GetY()
        {
            return y;
        }
        public int GetRoomIndex()
        {
            return room;
        }
        protected int x;
        protected int y;
        protected int room;
    }

    /// <summary>
    /// Stays -1 until Init stores the id.
    /// </summary>
    protected int dungeonId;
    /// <summary>
    /// Grid size, never below 100 on either axis.
    /// </summary>
    protected int width;
    protected int height;
    /// <summary>
    /// Bounds for a random room's side length, never below 12.
    /// </summary>
    protected int roomMin;
    protected int roomMax;
    /// <summary>
    /// Most traps any one room may get.
    /// </summary>
    protected int maxTrap;
    /// <summary>
    /// Generate reads this during Init, so SetTrap has to come first; the enemy and boss counts are
    /// read by their own placement methods.
    /// </summary>
    protected int numberOfTraps = 0;
    protected int numberOfEnemies = 0;
    protected int numberOfBosses = 0;

    protected Mode difficultMode = Mode.Normal;

    /// <summary>
    /// Interior rectangle of each room; a room's index here is the room id stored in its cells and
    /// exits. The ring around it, from xMin - 1 to xMax, holds its ring cells and doors.
    /// </summary>
    protected List<Rect> roomList = new List<Rect>();
    protected List<DoorClass> exitList = new List<DoorClass>();
    /// <summary>
    /// Indexed [x, y]; cells never written stay null and read as Unused.
    /// </summary>
    protected TileClass[,] tileList = new TileClass[0, 0];
    /// <summary>
    /// One entry per placed trap, holding the index of the room it went into; counting equal
    /// entries gives a room's trap count.
    /// </summary>
    protected List<int> trapList = new List<int>();
    /// <summary>
    /// One entry per cell covered by a ground prop, so CheckPropsDisplayAmount counts cells, not
    /// placements.
    /// </summary>
    protected List<WallTileData.Props> propsList = new List<WallTileData.Props>();

    protected List<RemovableObject> removableObject = new List<RemovableObject>();

    /// <summary>
    /// Next tile id for a wall block with no Room cell beside it; it starts at 5, past the ring
    /// segment ids 1 to 4, and rises by one per such block.
    /// </summary>
    protected int wallId = 5;

    /// <summary>
    /// Each size argument can only raise its default, so smaller values are ignored. For example,
    /// new Dungeon(80, 120, 8, 16, mode) gives a 100 by 120 grid with rooms 12 to 16 cells on a
    /// side.
    /// </summary>
    public Dungeon(int _mapWidth, int _mapHeight, int _roomMin, int _roomMax, Mode _difficultMode)
    {
        dungeonId = -1;
        width = 100;
        height = 100;
        roomMin = 12;
        roomMax = 12;
        maxTrap = 3;
        if (_mapWidth > width) width = _mapWidth;
        if (_mapHeight > height) height = _mapHeight;
        if (_roomMin > roomMin) roomMin = _roomMin;
        if (_roomMax > roomMax) roomMax = _roomMax;
        tileList = new TileClass[width, height];
        difficultMode = _difficultMode;
    }

    /// <summary>
    /// Both manager singletons are set up for this dungeon id before Generate, which reads room
    /// size, wall props and custom props from them. A room count of zero or less is raised to one.
    /// </summary>
    public void Init(int _room, int dungeonId, int exitPos = 0) 
    {
        if (_room <= 0) _room = 1;
        this.dungeonId = dungeonId;

        Galretix.Framework.Util.Singleton<WallTileManager>.Instance.InitWallTileSequence(dungeonId);

        Galretix.Framework.Util.Singleton<PropsManager>.Instance.InitProps(dungeonId);

        Generate(_room, exitPos);
    }

    // =================================================================== Functions ===================================================================

    bool CheckAreaTile(Rect _roomRect, Tile _tile){
        // True only when the rectangle keeps a one-cell margin from every grid edge and every cell
        // in [xMin, xMax) by [yMin, yMax) is _tile. On a 100-wide grid xMax may be at most 98, so
        // x = 1 with width 97 passes and width 98 fails. A rectangle crossing the margin fails
        // even when checking for Unused, which keeps rooms and corridors off the grid edge.
        if (_roomRect.xMin < 1 ||
            _roomRect.yMin < 1 ||
            _roomRect.xMax >= width-1 ||
            _roomRect.yMax >= height - 1) return false;

        for (int y = (int)_roomRect.yMin; y < (int)_roomRect.yMax; ++y){
            for (int x = (int)_roomRect.xMin; x < (int)_roomRect.xMax; ++x)
            {
                if (GetTile(x,y) != _tile) return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Offers every interior cell of the room to CreateRoomWall, which decides at random whether a
    /// wall block starts there; ring cells are not offered.
    /// </summary>
    void InitRoomWall(Rect _room) {
        for (int x = (int)_room.xMin; x < (int)_room.xMax; ++x)
        {
            for (int y = (int)_room.yMin; y < (int)_room.yMax; ++y)
            {
                CreateRoomWall(x, y);
            }
        }
    }

    /// <summary>
    /// Covers the prop's unitSize footprint from (x, y) toward higher x and y with Props cells,
    /// overwriting whatever they held, with room id 0. Only the (x, y) cell is flagged to show the
    /// prefab, so CreateMap spawns one object per prop. An id the PropsManager has no data for
    /// places nothing.
    /// </summary>
    public void CreateFixedProps(int id, int x, int y)
    {
        if (Galretix.Framework.Util.Singleton<PropsManager>.Instance.GetPropsData(id) == null) return;

        var unitSize = Galretix.Framework.Util.Singleton<PropsManager>.Instance.GetPropsData(id).unitSize;
        for (int xIndex = x; xIndex < x + unitSize.x; xIndex++){
            for (int yIndex = y; yIndex < y + unitSize.y; yIndex++){
                var displayProp = xIndex == x && yIndex == y ? true : false;
                SetTile(xIndex, yIndex, Tile.Props, 0, id, displayProp);
            }
        }
    }

    void CreateRoomWall(int _x,int _y) {
        // Integer Random.Range(0, 10) yields 0 to 9, so a block is tried from only two starting
        // cells in ten. Since roomMin is never below 12, range is always 5 and the block is 1 to 5
        // cells on each side, growing toward higher x and y.
        if (Random.Range(0, 10) > 1) return;
        if (GetTile(_x,_y) == Tile.Wall || GetTile(_x,_y) == Tile.ClosedDoor || GetTile(_x,_y) == Tile.Props) return;

        var roomID = -1;
        var range = roomMin < 5 ? roomMin : 5;

        Rect WallRect = new Rect();
        WallRect.x = _x;
        WallRect.y = _y;
        WallRect.width = Random.Range(1, range + 1);
        WallRect.height = Random.Range(1, range + 1);

        // The block plus a one-cell border must hold no Wall, ClosedDoor or Props, which keeps
        // blocks apart and off doorways and props. If the border touches a Room ring cell, the
        // block borrows that cell's segment id, the last one met in the scan, so it uses the same
        // wall tile; otherwise it takes a fresh id from wallId.
        for (int x = (int)WallRect.xMin - 1; x < (int)WallRect.xMax + 1; ++x){
            for (int y = (int)WallRect.yMin - 1; y < (int)WallRect.yMax + 1; ++y){
                if (GetTile(x, y) == Tile.Wall || GetTile(x, y) == Tile.ClosedDoor || GetTile(x, y) == Tile.Props){
                    return;
                }

                if (GetTile(x, y) == Tile.Room){
                    roomID = tileList[x, y].GetTileId();
                }
            }
        }

        if (roomID < 0)
        {
            roomID = wallId++;
        }

        // A block lying wholly on Floor first gets a ground prop; the fill below skips Props
        // cells, so the prop survives inside the block.
        if (CheckAreaTile(WallRect, Tile.Floor))
        {
            CreateGroundProps(WallRect);
        }

        for (int x = (int)WallRect.xMin; x < (int)WallRect.xMax; ++x){
            for (int y = (int)WallRect.yMin; y < (int)WallRect.yMax; ++y){
                // Room, Unused and Props cells are left alone, so a block spilling onto the ring
                // or past the room only walls its other cells. Every wall cell takes the room id
                // of the starting cell and rolls its own wall prop.
                if (GetTile(x,y) != Tile.Room && GetTile(x,y) != Tile.Unused && GetTile(x,y) != Tile.Props){
                    SetTile(x,y,Tile.Wall, tileList[_x,_y].GetRoomId(), GenerateWallProps(), true, roomID);
                }
            }
        }
    }

    void CreateGroundProps(Rect area)
    {
        // Asks PropsManager for a prop that fits the area, and stops if that prop has used up its
        // display amount.
        var props = Galretix.Framework.Util.Singleton<PropsManager>.Instance.GeneratePropsBaseArea(new Vector2(area.width, area.height), false);
        if (props != null)
        {
            var size = props.unitSize;

            //check display amount
            if (CheckPropsDisplayAmount(props)) return;

            // The float Random.Range includes its upper bound and the result is truncated. For an
            // area with xMin 10 and width 4 and a prop 2 wide, posX is 10, 11 or rarely 12, and 12
            // + 2 still ends at xMax 14.
            var posX = (int)Random.Range(area.xMin, area.xMax - size.x);
            var posY = (int)Random.Range(area.yMin, area.yMax - size.y);
            // Only the origin cell is tested for an existing prop before the whole footprint is
            // written.
            if (GetTile(posX, posY) != Tile.Props)
            {
                for (int x = posX; x < posX + size.x; ++x)
                {
                    for (int y = posY; y < posY + size.y; ++y)
                    {
                        if (tileList[x, y] != null)
                        {
                            var displayProp = x == posX && y == posY ? true : false;
                            SetTile(x, y, Tile.Props, tileList[x, y].GetRoomId(), props.id, displayProp);
                            propsList.Add(props);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rolls 0 to 99 against the manager's wall prop percentage; a hit asks for a 1 by 1 prop with
    /// the second argument true and returns its id. A miss, or no prop returned, gives -1, the
    /// no-prop value.
    /// </summary>
    int GenerateWallProps()
    {
        var rand = Random.Range(0, 100);
        if (rand < Galretix.Framework.Util.Singleton<PropsManager>.Instance.ShowWallPropsPercetage())
        {
            var props = Galretix.Framework.Util.Singleton<PropsManager>.Instance.GeneratePropsBaseArea(Vector2.one, true);
            if (props != null) return props.id;
        }
        return -1;
    }

    /// <summary>
    /// Returns true when the prop may not be shown again: its displayAmount is not -1, which means
    /// no limit, and propsList already holds at least that many entries equal to it. With
    /// displayAmount 2 it returns true at two entries and false at one.
    /// </summary>
    bool CheckPropsDisplayAmount(WallTileData.Props props)
    {
        var propCount = 0;
        for (int i = 0; i < propsList.Count; i++)
        {
            if (propsList[i] == props)
            {
                propCount++;
            }
        }
        if (props.displayAmount == -1 || props.displayAmount > propCount)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Picks a random cell one in from the room's edges; the float range is inclusive and
    /// truncated, so a room spanning x 44 to 56 gives 45 to 55. Fails at once when there are no
    /// rooms.
    /// </summary>
    bool PlaceObject(Tile _tile,int _roomIndex= 0) {
        if (roomList.Count == 0) return false;
        int PosX = (int)Random.Range(roomList[_roomIndex].xMin + 1, roomList[_roomIndex].xMax - 1);
        int PosY = (int)Random.Range(roomList[_roomIndex].yMin + 1, roomList[_roomIndex].yMax - 1);
        return PlaceObject(_tile, PosX, PosY, _roomIndex);
    }

    /// <summary>
    /// A free cell becomes _tile with the room index and no prop, and is recorded for
    /// RemoveRemovableObject. Callers passing fixed coordinates therefore still get a random cell
    /// in the same room when that cell is taken.
    /// </summary>
    bool PlaceObject(Tile _tile, int _x, int _y, int _roomIndex)
    {
        if (IsFreeTile(_x, _y)) {
             SetTile(_x,_y,_tile, _roomIndex, -1);
            removableObject.Add(new RemovableObject(_x, _y, _roomIndex));
            return true;
        }
        else
        {
            // On failure it retries at a new random spot in the same room, as long as the room
            // still has a free Floor tile. Otherwise the placement fails.
            if (!HasFreeTile(_roomIndex)) return false;
            return PlaceObject(_tile, _roomIndex);
        }
    }

    /// <summary>
    /// Scans the room one cell in from each edge; an empty roomList gives false.
    /// </summary>
    bool HasFreeTile(int _roomIndex)
    {
        if (roomList.Count == 0) return false;
        Rect r = roomList[_roomIndex];
        for (int x = (int)r.xMin + 1; x < (int)r.xMax - 1; ++x)
        {
            for (int y = (int)r.yMin + 1; y < (int)r.yMax - 1; ++y)
            {
                if (IsFreeTile(x, y)) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A cell is free when it is Floor, unless all nine cells of the 3 by 3 block whose low corner
    /// is (x, y) are ClosedDoor. Earlier traps, enemies, walls and props are not Floor, so placed
    /// objects never stack.
    /// </summary>
    bool IsFreeTile(int _x, int _y)
    {
        Rect area = new Rect(new Vector2(_x, _y), new Vector2(3, 3));
        return GetTile(_x, _y) == Tile.Floor && !CheckAreaTile(area, Tile.ClosedDoor);
    }

    /// <summary>
    /// Off-grid and never-written cells both read as Unused, which lets callers probe neighbours
    /// such as x - 1 without bounds checks.
    /// </summary>
    public Tile GetTile(int _x,int _y) {
        if (_x < 0 || _y < 0 || _x >= width || _y >= height || tileList[_x, _y] == null)
            return Tile.Unused;
        else
            return tileList[_x, _y].GetTileType();
    }

    /// <summary>
    /// Always replaces the cell with a new TileClass, dropping its earlier prop and id; there is no
    /// bounds check, so callers must stay inside the grid.
    /// </summary>
    void SetTile(int _x,int _y, Tile _tile, int _room = 0, int propsId = -1, bool show = false, int _tileId = 0) {
        tileList[_x, _y] = new TileClass(_tile, _room, _tileId, propsId, show);
    }

    /// <summary>
    /// Only stores the count; GenerateBossesPos places the bosses later.
    /// </summary>
    public void SetBosses(int _boss){
        numberOfBosses = _boss;
    }
    public void SetTrap(int _trap){
        numberOfTraps = _trap;
    }
    public void SetEnemies(int _enemy)
    {
        numberOfEnemies= _enemy;
    }
   
    // =================================================================== GetsSets ===================================================================
    public List<Rect> GetRoomlist()
    {
        return roomList;
    }

    /// <summary>
    /// An index past the end falls back to the first room.
    /// </summary>
    public Rect GetRoomRect(int _roomId = 0) {
        return _roomId < roomList.Count ? roomList[_roomId] : roomList[0];
    }

    public List<DoorClass> GetDoorslist() {
        return exitList;
    }

    public Rect GetDoorInRoom(int _room,Direction _dir = Direction.None) {

        // Integer Random.Range excludes its upper bound, so North to East + 1 picks one of the
        // four sides.
        Direction direction = _dir;
        // Random direction
        if (_dir == Direction.None)
            direction = (Direction)Random.Range((int)Direction.North, (int)Direction.East + 1);

        // find exit match leading to empty space
        foreach (DoorClass _exitList in exitList)
        {
            // this exit in the direction we want
            if (_exitList.GetRoomId() == _room && _exitList.GetDirection() == direction)
            {
                // For room exits the rect's x and y are the door cell itself.
                return _exitList.GetRect();
            }
        }

        // The call repeats until it finds a match. With None it picks a new random direction each
        // time; a fixed direction the room lacks moves on to the next side, North after East, so
        // two calls for the same side give the same door.
        return GetDoorInRoom(_room, _dir == Direction.None ? _dir : (Direction)((int)_dir % (int)Direction.East + 1));
    }

    /// <summary>
    /// Unlike GetTile this indexes the array directly, so the cell must be inside the grid and
    /// already written.
    /// </summary>
    public int GetRoomId(int _x, int _y) {
        return tileList[_x, _y].GetRoomId();
    }

    public TileClass[,] GetTileList() {
        return tileList;
    }

    /// <summary>
    /// Reports roomMax on both axes, the upper bound of random room size, not any one room's size.
    /// </summary>
    public Vector2 GetRoomSize() {
        return new Vector2(roomMax, roomMax);
    }

    public Mode GetDifficultyMode() {
        return difficultMode;
    }
    public int GetDungeonId() { return dungeonId; }

    // =================================================================== Generate ===================================================================

    void Generate(int _maxRoom,int exitPos)
    {
        // The first room is centred on the grid middle; Random.Range(1, 4) gives North, South or
        // West as its placement side, and as the first room it gets doors on all four sides. A
        // nonzero exitPos fixes this room's doors at that offset from its corner. If this room
        // cannot be placed, nothing else is generated.
        if (!MakeRoom(width / 2, height / 2, (Direction)Random.Range(1, 4), true, exitPos))
        {
            return;
        }

        //generate features
        if (difficultMode != Mode.Boss && difficultMode != Mode.Training)
        {
            // Each pass adds one feature off an existing exit, so _maxRoom counts the first room
            // too; the loop stops early when CreateFeature finds no spot.
            for (int room = 1; room < _maxRoom; ++room)
            {
                if (!CreateFeature())
                {
                    Debug.Log("Unable to place more features (placed " + room + ").");
                    break;
                }
            }
        }

        // Custom props go into every room in every mode, before walls, so CreateRoomWall steers
        // around them. Positions are relative to the room's interior corner minus one: a fixed
        // position (1, 1) lands on the room's first interior cell.
        for (int i = 0; i < roomList.Count; i++)
        {
            var listData = Galretix.Framework.Util.Singleton<WallTileManager>.Instance.GetWallTileData(dungeonId).customPropsList;
            for (int j = 0; j < listData.Count; j++)
            {
                var posX = 0;
                var posY = 0;

                if (listData[j].random)
                {
                    // Random positions are redrawn until the origin cell is not already a prop;
                    // only the origin is checked.
                    do
                    {
                        posX = (int)(roomList[i].x + Random.Range(listData[j].randomPosMin, listData[j].randomPosMax) - 1);
                        posY = (int)(roomList[i].y + Random.Range(listData[j].randomPosMin, listData[j].randomPosMax) - 1);
                    } while (GetTile(posX, posY) == Tile.Props);
                    
                }
                else
                {
                    posX = (int)(roomList[i].x + listData[j].position.x - 1);
                    posY = (int)(roomList[i].y + listData[j].position.y - 1);
                }

                CreateFixedProps(listData[j].id, posX, posY);
            }
        }

        //generate walls, traps
        if (difficultMode != Mode.Boss && difficultMode != Mode.Training)
        {
            // Walls come before traps, so traps land only on the Floor the wall blocks left.
            for (int i = 0; i < roomList.Count; i++)
            {
                InitRoomWall(roomList[i]);
            }

            // No room may hold more than maxTrap traps. The loop gives up once every room is full
            // (roomCount * maxTrap). It also gives up when PlaceObject fails, which happens with
            // no rooms or when the chosen room has no free Floor tile.
            while (trapList.Count < numberOfTraps)
            {
                int index = Random.Range(0, roomList.Count);
                var repetitiveTrap = 0;
                for (int i = 0; i < trapList.Count; i++)
                {
                    if (trapList[i] == index)
                    {
                        repetitiveTrap++;
                    }
                }
                if (repetitiveTrap < maxTrap)
                {
                    if (PlaceObject(Tile.Traps, index))
                    {
                        trapList.Add(index);
                    }
                    else
                    { 
                        Debug.Log("Unable to place up traps.");
                        // A failed placement ends Generate, leaving fewer traps than asked for.
                        return;
                    }
                }
                if (trapList.Count >= roomList.Count * maxTrap) break;
            }
            
        }
    }


    // fixed pos for enemies
    public void GenerateEnemiesPos(){
        // Each enemy goes to a random cell of a random room, and the first failed placement stops
        // the rest. Enemy cells are recorded in removableObject along with the traps.
        for (int i = 0; i < numberOfEnemies; ++i)
        {
            int index = Random.Range(0, roomList.Count);
            if (!PlaceObject(Tile.Enemy, index))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Every enemy first tries the same cell pos. The first takes it if it is Floor; later ones
    /// find an Enemy there and PlaceObject moves them to random cells of their randomly chosen
    /// room. For three enemies aimed at a Floor cell, one sits on pos and two go elsewhere.
    /// </summary>
    public void GenerateEnemiesPos(Vector2 pos)
    {
        for (int i = 0; i < numberOfEnemies; ++i)
        {
            int index = Random.Range(0, roomList.Count);
            if (!PlaceObject(Tile.Enemy,(int)pos.x, (int)pos.y, index))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Each boss is aimed at the truncated centre of a random room, so a room spanning x 44 to 56
    /// gives x 50. A repeat pick of that room sends the next boss to a random free cell there.
    /// </summary>
    public void GenerateBossesPos()
    {
        for (int i = 0; i < numberOfBosses; ++i)
        {
            int index = Random.Range(0, roomList.Count);
            if (!PlaceObject(Tile.Boss, (int)roomList[index].center.x, (int)roomList[index].center.y, index))
            {
                break;
            }
        }
    }

    bool CreateFeature()
    {
        if (exitList.Count == 0) return false;

        // Up to 1000 times, picks a random exit and a random cell on its strip, then tries North,
        // South, West and East from that cell in that order, returning on the first success. The
        // neighbour test passes whenever any of the four neighbours is not Wall. No exits means no
        // feature.
        for (int tryAgain = 0; tryAgain < 1000; ++tryAgain)
        {
            int index = Random.Range(0, exitList.Count);

            int x = (int)Random.Range(exitList[index].GetRect().xMin, exitList[index].GetRect().xMax);
            int y = (int)Random.Range(exitList[index].GetRect().yMin, exitList[index].GetRect().yMax);
            if (GetTile(x - 1, y) != Tile.Wall || GetTile(x, y - 1) != Tile.Wall || GetTile(x, y + 1) != Tile.Wall || GetTile(x + 1, y) != Tile.Wall)
            {
                for (int dir = (int)Direction.North; dir <= (int)Direction.East; ++dir)
                {
                    if (CreateFeature(index, x, y, (Direction)dir))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    bool CreateFeature(int _doorIndex, int _x, int _y, Direction _dir)
    {
        // Percent chance of building a room rather than a corridor.
        int chanceOfRoom = 100;

        // The delta points at the cell behind the new feature: a feature built North, toward lower
        // y, checks y + 1. That cell must be Wall, Floor or Corridor, so features only branch from
        // cells backed by existing space.
        int deltaX = 0;
        int deltaY = 0;

        if (_dir == Direction.North)
            deltaY = 1;
        else if (_dir == Direction.South)
            deltaY = -1;
        else if (_dir == Direction.West)
            deltaX = 1;
        else if (_dir == Direction.East)
            deltaX = -1;

        if (GetTile(_x + deltaX, _y + deltaY) != Tile.Wall && GetTile(_x + deltaX, _y + deltaY) != Tile.Floor && GetTile(_x + deltaX, _y + deltaY) != Tile.Corridor)
            return false;

        if (UnityEngine.Random.Range(0, 100) < chanceOfRoom)
        {
            // On success the branching cell becomes a ClosedDoor owned by the exit's room, which
            // is -1 for a corridor exit. The new room gets no door on the side facing back, so
            // this cell serves as that door.
            if (!MakeRoom(_x, _y, _dir))
                return false;

            SetTile(_x, _y, Tile.ClosedDoor, exitList[_doorIndex].GetRoomId());

            return true;
        }
        else
        {
            // A corridor ends in a door when the cell behind it is Floor and stays Corridor
            // otherwise.
            if (!MakeCorridor(_x, _y, _dir))
                return false;

            if (GetTile(_x + deltaX, _y + deltaY) == Tile.Floor)
                SetTile(_x, _y, Tile.ClosedDoor, exitList[_doorIndex].GetRoomId());
            else
                SetTile(_x, _y, Tile.Corridor, exitList[_doorIndex].GetRoomId());

            return true;
        }

    }

    bool MakeCorridor(int _x, int _y, Direction _dir) {
        // Builds a one-cell-wide strip 3 to 6 cells long beside (_x, _y) according to _dir, and
        // fails unless every cell of the strip is Unused.
        int minCorridor = 3;
        int maxCorridor = 6;

        Rect Corridor = new Rect();

        Corridor.x = _x;
        Corridor.y = _y;

        int rdm = UnityEngine.Random.Range(0, 1);

        //Horizental
        if (rdm == 1) {
            Corridor.width = UnityEngine.Random.Range(minCorridor,maxCorridor + 1);
            Corridor.height = 1;

            if (_dir == Direction.North)
            {
                Corridor.y = _y - 1;
                if (UnityEngine.Random.Range(0, 1) == 1)
                {
                    Corridor.x = (_x - Corridor.width) + 1;
                }
            }
            if (_dir == Direction.South)
            {
                Corridor.y = _y + 1;
                if (UnityEngine.Random.Range(0, 1) == 1)
                {
                    Corridor.x = (_x - Corridor.width) + 1;
                }
            }

            if (_dir == Direction.West)
            {
                Corridor.x = _x - Corridor.width;
            }
            if (_dir == Direction.East)
            {
                Corridor.x = _x + 1;
            }
        } else
            //Vertical
        {
            Corridor.width = 1;
            Corridor.height = UnityEngine.Random.Range(minCorridor , maxCorridor + 1);

            if (_dir == Direction.North)
            {
                Corridor.y = _y - Corridor.height;
            }

            if (_dir == Direction.South)
            {
                Corridor.y = _y + 1;
            }

            if (_dir == Direction.West)
            {
                Corridor.x = _x - 1;
                if (UnityEngine.Random.Range(0, 1) == 1)
                {
                    Corridor.y = (_y - Corridor.height) + 1;
                }
            }

            if (_dir == Direction.East)
            {
                Corridor.x = _x + 1;
                if (UnityEngine.Random.Range(0, 1) == 1)
                {
                    Corridor.y = (_y - Corridor.height) + 1;
                }
            }
        }

        if (CheckAreaTile(Corridor, Tile.Unused))
        {
            // An exit is added along each side of the strip that is longer than one cell, except a
            // side ruled out by _dir: no north-side exit when going South, no west-side one when
            // going East, and so on. These exits belong to no room (-1) and keep _dir as their
            // direction.
            if (_dir != Direction.South && Corridor.width != 1)
                exitList.Add(new DoorClass(-1, new Rect(Corridor.x, Corridor.y - 1, Corridor.width, 1), _dir));
            if (_dir != Direction.North && Corridor.width != 1)
                exitList.Add(new DoorClass(-1, new Rect(Corridor.x, Corridor.y + Corridor.height, Corridor.width, 1), _dir));
            if (_dir != Direction.East && Corridor.height != 1)
                exitList.Add(new DoorClass(-1, new Rect(Corridor.x - 1, Corridor.y, 1, Corridor.height), _dir));
            if (_dir != Direction.West && Corridor.height != 1)
                exitList.Add(new DoorClass(-1, new Rect(Corridor.x + Corridor.width, Corridor.y, 1, Corridor.height), _dir));
            
            // The strip and a one-cell ring around it all become Corridor, tagged with
            // roomList.Count, the index the next room will take.
            for (int y = (int)Corridor.y - 1; y < (int)(Corridor.y + Corridor.height + 1); ++y)
            {
                for (int x = (int)Corridor.x - 1; x < (int)(Corridor.x + Corridor.width + 1); ++x)
                {
                    SetTile(x, y, Tile.Corridor, roomList.Count);
                }
            }

            return true;
        }

        return false;

    }

    bool MakeRoom(int _x, int _y, Direction _dir, bool _firstRoom = false, int exitPos = 0) {

        int minRoom = roomMin;
        int maxRoom = roomMax;

        Rect room = new Rect();
        // A nonzero room size from WallTileManager fixes every room's size; otherwise each side is
        // drawn from roomMin to roomMax inclusive.
        if (Galretix.Framework.Util.Singleton<WallTileManager>.Instance.GetDungeonRoomSize() != Vector2.zero)
        {
            room.width = Galretix.Framework.Util.Singleton<WallTileManager>.Instance.GetDungeonRoomSize().x;
            room.height = Galretix.Framework.Util.Singleton<WallTileManager>.Instance.GetDungeonRoomSize().y;
        }
        else
        {
             room.width = UnityEngine.Random.Range(minRoom, maxRoom + 1);
             room.height = UnityEngine.Random.Range(minRoom, maxRoom + 1);
        }
        // The room is placed past (_x, _y) in _dir and centred on it along the other axis, with
        // the float half size truncated. Going North from x 50 with width 13, room.x is (int)(50 -
        // 6.5) = 43 and yMax equals _y.
        if (_dir == Direction.North)
        {
            room.x = (int)(_x - room.width / 2);
            room.y = _y - room.height;
        }

        if (_dir == Direction.South)
        {
            room.x = (int)(_x - room.width / 2);
            room.y = _y + 1;
        }

        if (_dir == Direction.West)
        {
            room.x = _x - room.width;
            room.y = (int)(_y - room.height / 2);
        }

        if (_dir == Direction.East)
        {
            room.x = _x + 1;
            room.y = (int)(_y - room.height / 2);
        }

        // Only the interior must be Unused. The ring may overlap older cells, and the fill below
        // writes only Unused ones, so shared walls and doors keep their first owner.
        if (CheckAreaTile(room, Tile.Unused))
        {
            int doorX = 0;
            int doorY = 0;

            // After Add, roomList.Count - 1 is this room's id, used for every door and cell below.
            roomList.Add(room);
            // A side without its own door uses the connecting door at _x, _y for masking.
            Vector2 northDoor = new Vector2(_x, _y), southDoor = northDoor, westDoor = northDoor, eastDoor = northDoor;

            // A room entered from the south skips its north door, and so on for each side, so it
            // gets no door facing back toward where it came from. The first room always gets all
            // four.
            if (_dir != Direction.South || _firstRoom)
            {
                // Door offsets are drawn two cells in from the low corner and three from the high
                // one, so xMin 44 and xMax 56 give doorX 46 to 53. A nonzero exitPos puts north
                // and south doors at xMin + exitPos and west and east ones at yMin + exitPos. The
                // exit strip starts at the door cell and runs room.width long.
                doorX = exitPos == 0 ? (int)Random.Range(room.xMin + 2, room.xMax-3) : (int)room.xMin + exitPos;
                doorY = (int)room.yMin - 1;
                exitList.Add(new DoorClass(roomList.Count - 1, new Rect(doorX, doorY, room.width, 1), Direction.North));
                northDoor = new Vector2(doorX, doorY);
                SetTile(doorX, doorY, Tile.ClosedDoor, roomList.Count - 1);
                // Boss mode adds a door cell on each side of this one along the wall.
                if (difficultMode == Mode.Boss)
                {
                    SetTile(doorX+1, doorY, Tile.ClosedDoor, roomList.Count - 1);
                    SetTile(doorX-1, doorY, Tile.ClosedDoor, roomList.Count - 1);
                }
            }

            if (_dir != Direction.North || _firstRoom)
            {
                doorX = exitPos == 0 ? (int)Random.Range(room.xMin + 2, room.xMax - 3) : (int)room.xMin + exitPos;
                doorY = (int)room.yMax;
                exitList.Add(new DoorClass(roomList.Count - 1, new Rect(doorX, room.yMax, room.width, 1), Direction.South));
                southDoor = new Vector2(doorX, doorY);
                SetTile(doorX, doorY, Tile.ClosedDoor, roomList.Count - 1);
                if (difficultMode == Mode.Boss)
                {
                    SetTile(doorX + 1, doorY, Tile.ClosedDoor, roomList.Count - 1);
                    SetTile(doorX - 1, doorY, Tile.ClosedDoor, roomList.Count - 1);
                }
            }

            if (_dir != Direction.East || _firstRoom)
            {
                doorX = (int)room.xMin - 1;
                doorY = exitPos == 0 ? (int)Random.Range(room.yMin + 2, room.yMax -3) : (int)room.yMin + exitPos;
                exitList.Add(new DoorClass(roomList.Count - 1, new Rect(doorX, doorY, 1, room.height), Direction.West));
                westDoor = new Vector2(doorX, doorY);
                SetTile(doorX, doorY, Tile.ClosedDoor, roomList.Count - 1);
                if (difficultMode == Mode.Boss)
                {
                    SetTile(doorX, doorY + 1, Tile.ClosedDoor, roomList.Count - 1);
                    SetTile(doorX, doorY - 1, Tile.ClosedDoor, roomList.Count - 1);
                }
            }

            if (_dir != Direction.West || _firstRoom)
            {
                doorX = (int)room.xMax;
                doorY = exitPos == 0 ? (int)Random.Range(room.yMin + 2, room.yMax - 3) : (int)room.yMin + exitPos;
                exitList.Add(new DoorClass(roomList.Count - 1, new Rect(doorX, doorY, 1, room.height), Direction.East));
                eastDoor = new Vector2(doorX, doorY);
                SetTile(doorX, doorY, Tile.ClosedDoor, roomList.Count - 1);
                if (difficultMode == Mode.Boss)
                {
                    SetTile(doorX, doorY + 1, Tile.ClosedDoor, roomList.Count - 1);
                    SetTile(doorX, doorY - 1, Tile.ClosedDoor, roomList.Count - 1);
                }
            }

            for (int y = (int)room.yMin - 1; y < (int)(room.yMax + 1); ++y)
            {
                for (int x = (int)room.xMin - 1; x < (int)(room.xMax + 1); ++x)
                {
                    // Each room is masked against its own four door positions, so its corner
                    // tiles come from where its own doors sit.
                    if (x == northDoor.x && y == northDoor.y) continue;
                    if (x == southDoor.x && y == southDoor.y) continue;
                    if (x == westDoor.x && y == westDoor.y) continue;
                    if (x == eastDoor.x && y == eastDoor.y) continue;
                    // Ring cells are split by the door positions into four segments that become
                    // Room cells with segment ids 1 (north-west), 2 (north-east), 3 (south-west)
                    // and 4 (south-east), each rolling a wall prop. Interior cells, and any cell
                    // these tests miss, become Floor.
                    if (GetTile(x, y) == Tile.Unused)
                    {
                        //North West
                        if (x < northDoor.x && y < westDoor.y)
                        {
                            if (x == (int)room.xMin - 1 || y == (int)room.yMin - 1)
                            {
                                SetTile(x, y, Tile.Room, roomList.Count - 1, GenerateWallProps(), true, 1);
                                continue;
                            }
                        }
                         
                        //North East
                        if (x > northDoor.x && y < eastDoor.y)
                        {
                            if (x == (int)room.xMax || y == (int)room.yMin - 1)
                            {
                                SetTile(x, y, Tile.Room, roomList.Count - 1, GenerateWallProps(), true, 2);
                                continue;
                            }
                        }

                        //South West
                        if (x < southDoor.x && y > westDoor.y)
                        {
                            if (x == (int)room.xMin - 1 || y == (int)room.yMax)
                            {
                                SetTile(x, y, Tile.Room, roomList.Count - 1, GenerateWallProps(), true, 3);
                                continue;
                            }
                        }
                        //South East
                        if (x > southDoor.x && y > eastDoor.y)
                        {
                            if (x == (int)room.xMax || y == (int)room.yMax)
                            {
                                SetTile(x, y, Tile.Room, roomList.Count - 1, GenerateWallProps(), true, 4);
                                continue;
                            }
                        }

                        SetTile(x, y, Tile.Floor, roomList.Count - 1);
                    }
                }
            }

            return true;
        }

        return false;
    }

// =================================================================== Create Map ===================================================================
    
    public void CreateMap(Ground _ground, int _tileX, int _tileY,Transform _parent = null){
        // The cell's fields are read before the switch, so the cell must have been written;
        // GetTile's Unused fallback does not protect these reads.
        var tileId = tileList[_tileX, _tileY].GetTileId();
        var prefabPath = Galretix.Framework.Util.Singleton<PropsManager>.Instance.GetPropsPath(tileList[_tileX, _tileY].GetPropId());
        var displayProp = tileList[_tileX, _tileY].GetShowProp();
        var props = Galretix.Framework.Util.Singleton<PropsManager>.Instance.GetPropsData(tileList[_tileX, _tileY].GetPropId());

        switch (GetTile(_tileX,_tileY)){
		    case Tile.Unused: break;
		    case Tile.Corridor:
            case Tile.Floor:
                {
                    break;
                }
		    case Tile.Room:
		    case Tile.Wall:{
            // Room ring cells and wall blocks share one path. The wall prefab named for the cell's
            // tile id is spawned at the ground cell's x and z, the ground cell is hidden and
            // marked blocked and not penetrable, and a displayed wall prop is stacked on top.
            WallTileData.WallTile wallTile = Galretix.Framework.Util.Singleton<WallTileManager>.Instance.GetWallTile(tileId);
            GameObject wall = Object.Instantiate(Resources.Load("Prefabs/Environments/Wall/" + wallTile.name)) as GameObject;
                ShowFence(_tileX, _tileY, wall, wallTile.fence);

            wall.transform.SetParent(_parent);
            wall.transform.position = new Vector3(_ground.transform.position.x, 0.5f, _ground.transform.position.z);
            wall.transform.localScale = new Vector3(1.48f, 1.48f, 1.48f);
            _ground.SetIsBlocked(true);
                _ground.SetIsPenetrable(false);

                _ground.gameObject.SetActive(false);

			    if (!string.IsNullOrEmpty(prefabPath) && displayProp)
			    {
			        GameObject propsPref = Object.Instantiate(Resources.Load(prefabPath)) as GameObject;
			        propsPref.transform.SetParent(_parent);
			        propsPref.transform.position = new Vector3(_ground.transform.position.x, 1.443f, _ground.transform.position.z);
                }
                break;
            }
            case Tile.Traps:{
                // Each trap cell rolls one of three settings when the map is built: a 0.3
                // duration, damageTimesMin 2 or damageTimesMax 2, with the other values left at
                // zero.
                var type = Random.Range(0, 3);
                var durationTime = 0f;
                var damageTimesMin = 0;
                var damageTimesMax = 0;
                var damagePercentage = 0f;
                var additionalDamage = 0;

                if (type == 0)
                {
                    durationTime = 0.3f;
                }
                else if (type == 1)
                {
                    damageTimesMin = 2;
                }
                else if (type == 2)
                {
                    damageTimesMax = 2;
                }

                _ground.SetTrap(new Trap(
                    Trap.TrapModes.PERMENANT,
                    Trap.TargetTypes.ALL,
                    _ground,
                    durationTime,
                    damageTimesMin,
                    damageTimesMax,
                    damagePercentage,
                    additionalDamage,
                    null,
                    _parent,
                    "Prefabs/Environments/Props/Trap"
                ));

                break;
            }
		    case Tile.Enemy:{break;}
		    case Tile.Props:{
                    // Every footprint cell takes the prop's blocking flags, but only the origin
                    // cell spawns the prefab.
                    _ground.SetIsBlocked(props.isBlock);
                    _ground.SetIsPenetrable(props.isPenetrable);

                    if (!string.IsNullOrEmpty(prefabPath) && displayProp)
                    {
                        GameObject propsPref = Object.Instantiate(Resources.Load(prefabPath)) as GameObject;
                        propsPref.transform.SetParent(_parent);
                        propsPref.transform.position = new Vector3(_ground.transform.position.x, 0.443f, _ground.transform.position.z);
                    }

                    break;
                }
		    default: break;
		}
	}

    /// <summary>
    /// A fence child is set to the wall tile's fence flag on each side whose neighbour is Floor,
    /// ClosedDoor, Traps, Props, Unused or Enemy, off-grid cells included. Other neighbours, such
    /// as Wall, Room or Corridor, leave that child as the prefab has it. x + 1 maps to fenceR, x -
    /// 1 to fenceL, y + 1 to fenceB and y - 1 to fenceF.
    /// </summary>
    void ShowFence(int x, int y, GameObject wall, bool show)
    {
        if (GetTile(x + 1, y) == Tile.Floor || GetTile(x + 1, y) == Tile.ClosedDoor || GetTile(x + 1, y) == Tile.Traps 
            || GetTile(x+1,y) == Tile.Props || GetTile(x + 1, y) == Tile.Unused || GetTile(x + 1, y) == Tile.Enemy)
        {
            wall.transform.FindChild("fenceR").gameObject.SetActive(show);
        }
        if (GetTile(x - 1, y) == Tile.Floor || GetTile(x - 1, y) == Tile.ClosedDoor || GetTile(x - 1, y) == Tile.Traps 
            || GetTile(x - 1, y) == Tile.Props || GetTile(x - 1, y) == Tile.Unused || GetTile(x - 1, y) == Tile.Enemy)
        {
            wall.transform.FindChild("fenceL").gameObject.SetActive(show);
        }
        if (GetTile(x, y + 1) == Tile.Floor || GetTile(x, y + 1) == Tile.ClosedDoor || GetTile(x, y + 1) == Tile.Traps 
            || GetTile(x, y + 1) == Tile.Props || GetTile(x, y + 1) == Tile.Unused || GetTile(x, y + 1) == Tile.Enemy)
        {
            wall.transform.FindChild("fenceB").gameObject.SetActive(show);
        }
        if (GetTile(x, y - 1) == Tile.Floor || GetTile(x, y - 1) == Tile.ClosedDoor || GetTile(x, y - 1) == Tile.Traps 
            || GetTile(x, y - 1) == Tile.Props || GetTile(x, y - 1) == Tile.Unused || GetTile(x, y - 1) == Tile.Enemy)
        {
            wall.transform.FindChild("fenceF").gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Turns every recorded trap, enemy and boss cell back into plain Floor with its room index,
    /// then empties the list. Because PlaceObject only writes onto Floor, this restores the cell
    /// type it replaced.
    /// </summary>
    public void RemoveRemovableObject() {
        for (int i = 0; i < removableObject.Count; ++i) {
            int x = removableObject[i].GetX();
            int y = removableObject[i].GetY();
            SetTile(x,y,Tile.Floor, removableObject[i].GetRoomIndex());
        }
        removableObject.Clear();
    }

    public List<RemovableObject> GetRemoveableObjectList(){
        return removableObject;
    }

    /// <summary>
    /// Returns false if any cell in the 10 by 10 window from offset -5 to +4 on each axis is
    /// EnemiesSpawn; off-grid cells read as Unused and pass.
    /// </summary>
    bool CheckNearObject(int _posX,int _posY) {
        for(int i = -5; i < 5; ++i) {
            for (int j = -5; j < 5; ++j) {
                if (GetTile(_posX + i, _posY + j) == Tile.EnemiesSpawn) {
                    return false;
                }
            }
        }
        return true;
    }

    //test tool
    public void ShowMap() {
        // Builds one text row per y. Each cell is p for a prop, c for a closed door, t for a trap,
        // - for an empty cell, or otherwise the cell's tile id digits, so ids of 10 or more take
        // two characters.
        string map = string.Empty;
        for (int y = 0; y < tileList.GetLength(1); ++y)
        {
            for (int x = 0; x < tileList.GetLength(0); ++x)
            {
                if (tileList[x, y] != null)
                {
                    if (tileList[x, y].GetTileType() == Tile.Props  )
                    {
                        map += "p";
                    }
                    else if (tileList[x, y].GetTileType() == Tile.ClosedDoor)
                    {
                        map += "c";
                    }
                    else if (tileList[x, y].GetTileType() == Tile.Traps)
                    {
                        map += "t";
                    }
                    else
                    {
                        map += tileList[x, y].GetTileId();
                    }
                }
                else
                {
                    map += "-";
                }
            }
            map += "\n";
        }
    }

}
