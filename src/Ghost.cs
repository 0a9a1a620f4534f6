/*
 * Drives a ghost enemy that can be placed and saved in the level editor and, in play, walks a
 * looping waypoint path, chases characters through a grid search, flees, or flies off the map.
 * Update runs OnUpdate only while the game is in progress. OnUpdate counts down the flee timer,
 * then moves the ghost with UpdateFollowing for the red type or UpdateMoving for the others, and
 * finally CheckDistance starts the wake-up coroutine when a character is close and unobstructed.
 * UpdateSpriteAnim picks the sprite from the shared flags isFlyingAwayState, fleeTimeRemaining,
 * isWakeUpState and isMovingState, in that priority. Init sets the first segment and speed before
 * movement, and UpdateSpeed rescales segment timing as pac dots are eaten.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenraTra;

public class Ghost : LevelElement {
    /// <summary>
    /// Shared by all ghosts; reset to 0 whenever any ghost's flee state ends.
    /// </summary>
    public static int EatenGhostWithSamePowerPellet = 0;
    public static float FLEE_STATE_TIME = 5f;
    public static float WAKEUP_DISTANCE = 200f;
    public static float T_EMISSION_RATE = 10;
    public static float T_LIFETIME = 1.5f;
    public float minSpeed;
    public float maxSpeed;
    public PackedSprite ps_sprite;
    public ParticleSystem trail;
    public ParticleSystem zzz;
    [HideInInspector]
    public bool isEaten = false;
    /// <summary>
    /// Seconds left in the flee state; -1 means not fleeing, and every check tests for a value of 0
    /// or more rather than a separate flag.
    /// </summary>
    private float fleeTimeRemaining = -1f;
    /// <summary>
    /// These three fields describe the current path segment: pathProgress is the elapsed time
    /// divided by the segment's travel time, and previusTarget and currentTarget are indices into
    /// path.
    /// </summary>
    private float timeSincePreviusTarget;
    private float currentSegmentTime;
    private float pathProgress;
    private int currentTarget;
    private int previusTarget;
    private float _actSpeed;
    private bool isMovingState = false;
    private bool isWakeUpState = false;
    private bool isFlyingAwayState = false;
    private bool isFleeInTheEnd = false;
    /// <summary>
    /// Set once a red ghost has woken and cleared when it reaches its home grid in CalculatePath;
    /// it stops SetWakeUpState from running a second time meanwhile.
    /// </summary>
    private bool isRedGhostWakedUp = false;
    private bool isEditor = false;
    private Character targetPac;
    private static int _wakedUpRedGhostCount;
    /// <summary>
    /// Counts red ghosts that are chasing; every change passes both the previous and the new count
    /// to the game mode's chase sound update.
    /// </summary>
    public static int WakedUpRedGhostCount
    {
        get { return _wakedUpRedGhostCount; }
        set
        {
            int prev = _wakedUpRedGhostCount;
            _wakedUpRedGhostCount = value;
            if (CGame.gameMode != null)
            {
                CGame.gameMode.UpdateChasingGhostSound(prev, value);
            }
        }
    }
    private Vector3 flyAwayDirection;
    private float flyAwayTimeStarted;
    private bool spriteUpdated;
    private bool nearCharacter;
    private Grid targetGrid;
    private Grid actualGrid;
    /// <summary>
    /// Interpolation factor between actualGrid and targetGrid for the red ghost; starting above 1
    /// makes the first moving frame compute a path at once.
    /// </summary>
    private float followParam = 2f;
    private Queue<Grid> navMapQueue = new Queue<Grid>();
    /// <summary>
    /// Scratch distance map indexed [y][x], allocated in Start and refilled from the level's
    /// ghostPathMap for every search.
    /// </summary>
    private int[][] navMap;
    /// <summary>
    /// Fraction of pac dots eaten, from 0 to 1; speeds are multiplied by (1 + ratio), so a ghost
    /// moves twice as fast once all dots are eaten.
    /// </summary>
    private float ratio;
    public List<Grid> path = new List<Grid>();
    
    public override LevelElement Copy() {
        // The copy gets an empty path list of its own instead of the source's waypoints, plus both
        // speeds.
        Ghost tempSelectable = base.Copy() as Ghost;
        tempSelectable.path = new List<Grid>();
        tempSelectable.minSpeed = minSpeed;
        tempSelectable.maxSpeed = maxSpeed;
        return tempSelectable;
    }

    public override void SetEditorMode() {
        Destroy(colliderContainer.gameObject);
        ps_sprite.SetState((int)GhostUtil.GhostState.Right);
        isEditor = true;
    }
    
    public override bool AllowOnSameTile(eElementType eType) {
        // Compares the class of the stored prototype for eType, so any element built from the
        // Ghost class is refused on this tile.
        System.Type type = Storage.Instance.GetLevelElementByType(eType).GetType();
        
        if(type == this.GetType()) { //levelelement not allowed on same tile.
            return false;
        }
        return true;
    }
    
    public override void LoadHashtable(Hashtable data) {
        base.LoadHashtable(data);
        
        // Each path point is stored as an x and y string pair and appended to whatever path
        // already holds.
        ArrayList path_temp = data["p"] as ArrayList;
        foreach(object o in path_temp) {
            Hashtable coord = o as Hashtable;
            Grid g = new Grid(int.Parse(coord["x"].ToString()), int.Parse(coord["y"].ToString()));
            path.Add(g);
        }
        
        // s is required; s2 is optional, and when it is absent maxSpeed keeps its current value.
        minSpeed = float.Parse(data["s"].ToString());
        if (data["s2"] != null)
        {
            maxSpeed = float.Parse(data["s2"].ToString());
        }
    }
    
    public override Hashtable ToHashtable() {
        Hashtable data = base.ToHashtable();
        
        ArrayList path_temp = new ArrayList();
        foreach(Grid g in path) {
            Hashtable coord = new Hashtable();
            coord["x"] = g.x.ToString();
            coord["y"] = g.y.ToString();
            path_temp.Add(coord);
        }
        data["p"] = path_temp;
        
        // Speeds are written as strings to match the parsing in LoadHashtable.
        data["s"] = minSpeed.ToString();
        data["s2"] = maxSpeed.ToString();
        
        return data;
    }
    
    public IEnumerator SetWakeUpState() {
        // Only red and blue ghosts wake, and not while a wake-up is already running.
        if(!isWakeUpState && (type == eElementType.Character_Enemy_Ghost_Red || type == eElementType.Character_Enemy_Ghost_Blue))
        {
            if (!isRedGhostWakedUp)
            {
                // CheckDistance starts this before it sets nearCharacter, and the coroutine runs
                // synchronously up to its first wait, so the sound plays on the first frame a
                // character is noticed and not on later frames while it stays in view.
                if (!nearCharacter && fleeTimeRemaining == -1f)
                {
                    SoundManager.Instance.Play(SoundManager.eSoundClip.Game_GhostAwake, 1, true);
                }
                
                isWakeUpState = true;
                UpdateSpriteAnim(previusTarget, currentTarget);
                zzz.Stop();
                zzz.playbackSpeed = 5f;
                // Blue ghosts wait 2 seconds and then resume their sleep particles unless they are
                // flying away; red ghosts wait 1 second.
                if (type != eElementType.Character_Enemy_Ghost_Red)
                {
                    yield return new WaitForSeconds(2);
                    if(zzz != null && !isFlyingAwayState)
                    {
                        zzz.Play();
                        zzz.playbackSpeed = 1f;
                    }
                }
                else
                {
                    yield return new WaitForSeconds(1);
                }
                // Only red and blue reach this point, so the result is true for red and false for
                // blue.
                isMovingState = (type == eElementType.Character_Enemy_Ghost_Red) || (type != eElementType.Character_Enemy_Ghost_Blue && path.Count >= 2);
                isWakeUpState = false;
                UpdateSpriteAnim(previusTarget, currentTarget);
                if(type == eElementType.Character_Enemy_Ghost_Red)
                {
                    isRedGhostWakedUp = true;
                    // Going through the property notifies the game mode's chase sound.
                    WakedUpRedGhostCount++;
                    trail.Play();
                }
            }
        }
    }
    
    public void SetFleeState(bool _isFlee) {
        if(_isFlee) {
            isFleeInTheEnd = false;
            // Fleeing applies the same moving rule as waking: red always moves, blue never does,
            // and other types move only with a path of at least two points.
            isMovingState = type == eElementType.Character_Enemy_Ghost_Red || (type != eElementType.Character_Enemy_Ghost_Blue && path.Count >= 2);
            fleeTimeRemaining = FLEE_STATE_TIME;
            if(zzz != null) {
               zzz.Stop();
               zzz.playbackSpeed = 5f;
            }
        } else {
            // Ending the flee resets the shared eaten counter and puts a ghost that is not moving
            // back to its sleep particles.
            EatenGhostWithSamePowerPellet = 0;
            fleeTimeRemaining = -1f;
            if(!isMovingState && zzz != null) {
                zzz.Play();
                zzz.playbackSpeed = 1f;
            }
            if(type == eElementType.Character_Enemy_Ghost_Red) {
                ps_sprite.SetState((int)GhostUtil.GhostState.ChaseRunningUp); //ye sadece anim update etmek icin
            }
        }
        UpdateSpriteAnim(previusTarget, currentTarget);
    }
    
    public bool IsInFleeState() {
        return fleeTimeRemaining >= 0f;
    }
    
    /// <summary>
    /// Chooses one sprite state by priority: flying away, then fleeing, waking, moving, and idle.
    /// </summary>
    private void UpdateSpriteAnim(int prev, int cur) {
        if(isFlyingAwayState) {
            // While flying away, prev and cur are the heading's x and y multiplied by 100 (see
            // OnUpdate), not path indices.
            if(prev < cur) {
                if(prev > 0) {//take into account that dont saved prev for first move when ghost out of house
                    ps_sprite.SetState((int)GhostUtil.GhostState.FlyingAwayDown);
                } else {
                    ps_sprite.SetState((int)GhostUtil.GhostState.FlyingAwayRight);
                }
            } else if(cur < 0)  {
                ps_sprite.SetState((int)GhostUtil.GhostState.FlyingAwayLeft);
            } else {
                ps_sprite.SetState((int)GhostUtil.GhostState.FlyingAwayUp);
            }
        } else if(fleeTimeRemaining >= 0f) {
            // With more than 2 seconds left the normal flee sprite is shown; in the last 2 seconds
            // the flee-end sprite is set only once, guarded by isFleeInTheEnd.
            if(fleeTimeRemaining > 2f) {
                ps_sprite.SetState((int)GhostUtil.GhostState.ChaseFleeing);
            } else if(!isFleeInTheEnd) {
                ps_sprite.SetState((int)GhostUtil.GhostState.ChaseFleeEnd);
            }
        } else if(isWakeUpState) {
            ps_sprite.SetState((int)GhostUtil.GhostState.ChaseRunningUp);
        } else if(isMovingState) {
            if(path != null && path.Count >= 2) {
                // A horizontal change wins over a vertical one, and equal points leave the sprite
                // unchanged. Example: from (2,5) to (3,6) chooses Right.
                if(path[cur].x > path[prev].x) {
                    ps_sprite.SetState((int)GhostUtil.GhostState.Right);
                } else if(path[cur].x < path[prev].x) {
                    ps_sprite.SetState((int)GhostUtil.GhostState.Left);
                } else if(path[cur].y > path[prev].y) {
                    ps_sprite.SetState((int)GhostUtil.GhostState.Up);
                } else if(path[cur].y < path[prev].y) {
                    ps_sprite.SetState((int)GhostUtil.GhostState.Down);
                }
            }
        } else {
            ps_sprite.SetState((int)GhostUtil.GhostState.Idle);
        }
        spriteUpdated = true;
    }
    
    private void CheckDistance() {
        if(isWakeUpState) {
            return;
        }
        
        // A character wakes the ghost only when it is live, is not a friend ghost, is within
        // WAKEUP_DISTANCE, and is not hidden behind a collider on the ray.
        foreach (Character ch in Level.activeCharacters) {
            if(ch != null && ch.IsLive() && ch.type !=  eElementType.Character_Friend_Ghost && Vector2.Distance(this.transform.position, ch.transform.position) < WAKEUP_DISTANCE) {
                RaycastHit hitInfo;
                Physics.Raycast(this.transform.position, ch.transform.position - this.transform.position, out hitInfo, WAKEUP_DISTANCE, 0x10000); //Layer 16
                // No hit, or a hit collider farther away than the character, counts as a clear
                // line of sight; the distance is measured to the collider's transform, not to the
                // hit point.
                if(hitInfo.collider == null || Vector2.Distance(hitInfo.collider.transform.position, this.transform.position) > Vector2.Distance(ch.transform.position, this.transform.position)) {
                    // Started on CGame.Instance, so the coroutine runs regardless of whether this
                    // ghost's own GameObject is active.
                    CGame.Instance.StartCoroutine(SetWakeUpState());
                    nearCharacter = true;
                    return;
                }
            }
        }
        nearCharacter = false;
    }
    
    public void FlyAway() {
        // Picks a random heading in the XY plane, which OnUpdate then steers and moves along.
        flyAwayDirection = Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector3.right;
        flyAwayTimeStarted = Time.time;
        isFlyingAwayState = true;
        if(zzz != null) {
            zzz.Stop();
            zzz.playbackSpeed = 5f;
        }
        isMovingState = isWakeUpState = false;
        fleeTimeRemaining = -1f;
        
        // With its colliders gone, a flying ghost no longer takes part in collisions.
        colliderContainer.SetActive(false);
        Destroy(colliderContainer);
    }

    private void UpdateTrailParams()
    {
        if (trail == null || _actSpeed == 0)
        {
            return;
        }
        // Example: with T_EMISSION_RATE 10, speed 200 and ratio 0.5, the rate is 10 * 300 / 100 =
        // 30 particles per second.
        trail.emissionRate = T_EMISSION_RATE * (_actSpeed*(1+ratio)) / 100;
    }

    public override void Init() {
        base.Init();

        actualGrid = grid;
        // Pink and orange ghosts fall back to a speed of 1 when the saved speeds are not positive.
        if (type == eElementType.Character_Enemy_Ghost_Pink || type == eElementType.Character_Enemy_Ghost_Orange)
        {
            if (minSpeed <= 0)
            {
                minSpeed = 1f;
            }
            if (maxSpeed <= 0)
            {
                maxSpeed = 1f;
            }
        }
        // Pink ghosts roll a speed between min and max; every other type uses maxSpeed.
        if (type == eElementType.Character_Enemy_Ghost_Pink)
        {
            _actSpeed = UnityEngine.Random.Range(minSpeed, maxSpeed);
        }
        else 
        {
            _actSpeed = maxSpeed;
        }
        UpdateTrailParams();

        if (type == eElementType.Character_Enemy_Ghost_Red)
        {
            // The red ghost's trail stays off until it wakes.
            trail.Stop();
        }
        // With at least two waypoints, the ghost starts exactly on point 0 heading to point 1, and
        // the segment time is the world distance divided by speed.
        if (path != null && path.Count >= 2)
        {
            previusTarget = 0;
            currentTarget = 1;
            pathProgress = 0;
            currentSegmentTime = Vector2.Distance(new Vector3((float)(path[previusTarget].x * Level.blockSize), (float)(path[previusTarget].y * Level.blockSize), 0f),
                                                  new Vector3((float)(path[currentTarget].x * Level.blockSize), (float)(path[currentTarget].y * Level.blockSize), 0f)) / _actSpeed;
            this.transform.position = Vector3.Lerp(new Vector3((float)(path[previusTarget].x * Level.blockSize), (float)(path[previusTarget].y * Level.blockSize), 0.0f),
                                                new Vector3((float)(path[currentTarget].x * Level.blockSize), (float)(path[currentTarget].y * Level.blockSize), 0.0f),
                                                pathProgress);
            timeSincePreviusTarget = 0;
            // Only orange and pink patrol the path from the start; red and blue wait to be woken.
            isMovingState = ((type == eElementType.Character_Enemy_Ghost_Orange) || (type == eElementType.Character_Enemy_Ghost_Pink)) && (path.Count >= 2);
        }
        
        UpdateSpriteAnim(previusTarget, currentTarget);
        // Cleared so that UpdateMoving can turn the sprite early when the ghost first nears point
        // 1.
        spriteUpdated = false;
    }
    
    protected override void OnUpdate() {
        base.OnUpdate();
        
        if(isFlyingAwayState) {
            // For the first 2 seconds the heading swings hard (up to 1800 degrees per second
            // either way), then it drifts by up to 90 degrees per second; speed stays at 1000
            // units per second, and the ghost is deactivated after 5 seconds.
            if((Time.time - flyAwayTimeStarted) < 2f) {
                flyAwayDirection = Quaternion.Euler(0, 0, Random.Range(-360f, 360f) * Time.deltaTime * 5f) * flyAwayDirection;
            } else {
                flyAwayDirection = Quaternion.Euler(0, 0, Random.Range(-90f, 90f) * Time.deltaTime) * flyAwayDirection;
            }
            transform.position = transform.position + (flyAwayDirection * Time.deltaTime * 1000f);
            UpdateSpriteAnim((int)(flyAwayDirection.x * 100), (int)(flyAwayDirection.y * 100));
            if((Time.time - flyAwayTimeStarted) > 5f) {
                isFlyingAwayState = false;
                gameObject.SetActive(false);
            }
        }
        else 
        {
            if (fleeTimeRemaining >= 0f)
            {
                fleeTimeRemaining -= Time.deltaTime;
                // The sprite switches to flee-end once when 2 seconds remain; when the timer drops
                // below 0, the flee state ends.
                if (fleeTimeRemaining <= 2f && !isFleeInTheEnd)
                {
                    UpdateSpriteAnim(previusTarget, currentTarget);
                    isFleeInTheEnd = true;
                }
                if (fleeTimeRemaining < 0f)
                {
                    SetFleeState(false);
                }
            }
            
            if(type == eElementType.Character_Enemy_Ghost_Red) {
                UpdateFollowing();
            } else {
                UpdateMoving();
            }
            CheckDistance();
        }
    }
    
    void Update () {
        // Nothing moves while paused or while the game mode is not in progress.
        if(paused)
           return;
        
        if (CGame.gameMode != null && CGame.gameMode.State == GameMode.eState.inprogress)
        {
            OnUpdate();
        }    
    }

    public void UpdateSpeed()
    {
        // Segment times are rebuilt so the current pathProgress is kept and the ghost does not
        // jump when its speed changes. Example: a 64-unit segment at speed 32 with ratio 0.5 takes
        // 64 / 48 = 1.33 s, so at progress 0.5 the elapsed time becomes 0.67 s.
        ratio = (float)CGame.gameMode.GetEatenPacDot() / (float)CGame.gameMode.Level.GetPacDotCount();
        if (type == eElementType.Character_Enemy_Ghost_Red
           && isWakeUpState
           && isMovingState)
        {
            currentSegmentTime = Vector2.Distance(new Vector3((float)(actualGrid.x * Level.blockSize), (float)(actualGrid.y * Level.blockSize), 0f),
                                                  new Vector3((float)(targetGrid.x * Level.blockSize), (float)(targetGrid.y * Level.blockSize), 0f)) / (_actSpeed * (1 + ratio));
            timeSincePreviusTarget = currentSegmentTime * pathProgress;
        }
        if ((type == eElementType.Character_Enemy_Ghost_Orange || type == eElementType.Character_Enemy_Ghost_Pink) && path != null && path.Count >= 2)
        {
            currentSegmentTime = Vector2.Distance(new Vector3((float)(path[previusTarget].x * Level.blockSize), (float)(path[previusTarget].y * Level.blockSize), 0f),
                                                  new Vector3((float)(path[currentTarget].x * Level.blockSize), (float)(path[currentTarget].y * Level.blockSize), 0f)) / (_actSpeed * (1 + ratio));
            timeSincePreviusTarget = currentSegmentTime * pathProgress;
        }
        UpdateTrailParams();
    }
    
    private void Start() {
        // No nav map is built in the level editor.
        if (LevelEditorLogic.instance != null)
        {
            return;
        }
        int w = CGame.gameMode.Level.width;
        int h = CGame.gameMode.Level.height;
        
        // Rows are y and columns are x, matching navMap[y][x] everywhere below.
        navMap = new int[h][];
        for(int i=0; i<h; i++) {
            navMap[i] = new int[w];
        }
    }
    
    private void UpdateFollowing() {
        if(isEditor)
            return;
        
        if(!isWakeUpState && isMovingState) {
            // followParam grows by speed / blockSize per second, which is blocks per second; when
            // it passes 1 the ghost has reached targetGrid and the next step is computed. Example:
            // speed 100, blockSize 50 and ratio 0 give 2 blocks per second, so a new step every
            // 0.5 s.
            followParam += _actSpeed * (1f+ratio) / Level.blockSize * Time.deltaTime;
            if(followParam >= 1f) {
                CalculatePath();
                followParam = 0f;
            }
            
            Vector3 pos = transform.position;
            Vector3 act = new Vector3(actualGrid.x*Level.blockSize, actualGrid.y*Level.blockSize, pos.z);
            Vector3 target = new Vector3(targetGrid.x*Level.blockSize, targetGrid.y*Level.blockSize, pos.z);
            // Lerp with followParam between 0 and 1 places the ghost between its last grid and the
            // next one.
            transform.position = Vector3.Lerp(act, target, followParam);
        }
    }
    
    private void CalculatePath() {
        // The map is copied fresh for each search because the search overwrites cells.
        for(int i=0; i<navMap.Length; i++) {
            for(int j=0; j<navMap[i].Length; j++) {
                navMap[i][j] = CGame.gameMode.Level.ghostPathMap[i][j];
            }
        }
        
        // When the cell being entered holds 10000 in the base map, the ghost swaps its two grids
        // and heads back the way it came, without searching.
        if(targetGrid != null && navMap[targetGrid.y][targetGrid.x] == 10000) {
            Grid temp = new Grid(actualGrid.x, actualGrid.y);
            actualGrid = targetGrid;
            targetGrid = temp;
            return;
        }
        
        // Each live character that is not a friend ghost has its cell marked 9999, the value
        // ExtendNavMap stops on; only the upper bounds are checked before marking.
        foreach(Character ch in Level.activeCharacters) {
            if(ch.type != eElementType.Character_Friend_Ghost && ch.IsLive()) {
                // Adding half a block before dividing rounds to the nearest cell for non-negative
                // positions. Example: with blockSize 64 and x = 100, (100 + 32) / 64 gives cell 2.
                int x = (int)((ch.transform.position.x+Level.blockSize/2)/Level.blockSize);
                int y = (int)((ch.transform.position.y+Level.blockSize/2)/Level.blockSize);
                if(y < navMap.Length && x < navMap[0].Length) {
                    navMap[y][x] = 9999;
                }
            }
        }
        
        actualGrid = new Grid((int)((transform.position.x+Level.blockSize/2)/Level.blockSize),
                              (int)((transform.position.y+Level.blockSize/2)/Level.blockSize));
        // The ghost's own cell gets distance 1; the search writes each reached open cell as its
        // neighbour's value plus one.
        navMap[actualGrid.y][actualGrid.x] = 1;
        Grid original = new Grid(actualGrid.x, actualGrid.y);
        targetGrid = null;
        ExtendNavMap(original);
        // When no character is reachable, the ghost walks back toward its home grid instead; if it
        // is already there, it falls asleep, lowers the chase count, stops its trail and restarts
        // its sleep particles.
        if(targetGrid == null) {
            targetGrid = new Grid(grid.x, grid.y);
            targetGrid = DetermineTargetGrid(original, targetGrid);
            if(actualGrid.x == targetGrid.x && actualGrid.y == targetGrid.y) {
                isWakeUpState = false;
                Ghost.WakedUpRedGhostCount--;
                isMovingState = false;
                isRedGhostWakedUp = false;
                ps_sprite.SetState((int)GhostUtil.GhostState.Idle);
                trail.Stop();
                zzz.Play();
                zzz.playbackSpeed = 1f;
            }
        } else {
            // DetermineTargetGrid reduces the found cell to the single next step out of the
            // ghost's cell.
            targetGrid = DetermineTargetGrid(original, targetGrid);
        }
    }
    
    /// <summary>
    /// Breadth-first fill from origin: neighbours holding 10001 get origin's value plus one and are
    /// queued, checked in the order left, down (y+1), right, up (y-1). The first neighbour holding
    /// 9999 becomes targetGrid and the queue is cleared; otherwise the next queued cell is
    /// processed by a recursive call.
    /// </summary>
    private void ExtendNavMap(Grid origin) {
        if(origin.x > 0) {
            Grid left = new Grid(origin.x-1, origin.y);
            if (navMap[left.y][left.x] == 10001)
            {
                navMap[left.y][left.x] = navMap[origin.y][origin.x] + 1;
                navMapQueue.Enqueue(left);
            }
            else if (navMap[left.y][left.x] == 9999)
            {
                targetGrid = left;
                navMapQueue.Clear();
                return;
            }
        }
        if(origin.y < navMap.Length-1) {
            Grid down = new Grid(origin.x, origin.y+1);
            if (navMap[down.y][down.x] == 10001)
            {
                navMap[down.y][down.x] = navMap[origin.y][origin.x] + 1;
                navMapQueue.Enqueue(down);
            }
            else if (navMap[down.y][down.x] == 9999)
            {
                targetGrid = down;
                navMapQueue.Clear();
                return;
            }
        }
        if(origin.x < navMap[0].Length-1) {
            Grid right = new Grid(origin.x+1, origin.y);
            if (navMap[right.y][right.x] == 10001)
            {
                navMap[right.y][right.x] = navMap[origin.y][origin.x] + 1;
                navMapQueue.Enqueue(right);
            }
            else if (navMap[right.y][right.x] == 9999)
            {
                targetGrid = right;
                navMapQueue.Clear();
                return;
            }
        }
        if(origin.y > 0) {
            Grid up = new Grid(origin.x, origin.y-1);
            if (navMap[up.y][up.x] == 10001)
            {
                navMap[up.y][up.x] = navMap[origin.y][origin.x] + 1;
                navMapQueue.Enqueue(up);
            }
            else if (navMap[up.y][up.x] == 9999)
            {
                targetGrid = up;
                navMapQueue.Clear();
                return;
            }
        }
        // An empty queue ends the search with targetGrid still null.
        if(navMapQueue.Count > 0) {
            ExtendNavMap(navMapQueue.Dequeue());
        } 
    }
    
    /// <summary>
    /// Walks from dest down the distance values back to origin, stepping to the first lower
    /// neighbour in the order left, down, right, up, and returns the cell visited just before
    /// origin, which is the first step out of origin. Example: a walk over values 4, 3, 2, 1
    /// returns the cell holding 2. If dest equals origin, a copy of dest is returned.
    /// </summary>
    private Grid DetermineTargetGrid(Grid origin, Grid dest) {
        Grid actualSelected = new Grid(dest.x, dest.y);
        while(dest.x != origin.x || dest.y != origin.y) {
            actualSelected = new Grid(dest.x, dest.y);
            if(dest.x > 0 && navMap[dest.y][dest.x-1] < navMap[dest.y][dest.x]) {
                dest.x--;
            }
            else if(dest.y < navMap.Length-1 && navMap[dest.y+1][dest.x] < navMap[dest.y][dest.x]) {
                dest.y++;
            }
            else if(dest.x < navMap[0].Length-1 && navMap[dest.y][dest.x+1] < navMap[dest.y][dest.x]) {
                dest.x++;
            }
            else if(dest.y > 0 && navMap[dest.y-1][dest.x] < navMap[dest.y][dest.x]) {
                dest.y--;
            }
        }
        return actualSelected;
    }
    
    /// <summary>
    /// A missing block counts as a wall, as does any element whose type value lies from 300 to 336.
    /// </summary>
    private bool HasWallOnGrid(Grid g) {
        Block block;
        block = CGame.gameMode.Level.GetBlockByGrid(g);
        if(block==null) {
            return true;
        }

        foreach(LevelElement levelElement in block.levelElements) {
            if((int)levelElement.type >= 300 && (int)levelElement.type < 337)
                return true;
        }

        return false;
    }
    
    public void Die() {

    }
    
    private void UpdateMoving() {
        if(isEditor)
            return;
        
        // Blue ghosts, and ghosts that are waking or idle, do not walk the path.
        if(!isWakeUpState && isMovingState && type != eElementType.Character_Enemy_Ghost_Blue) {
            if(path == null || path.Count < 2)
                return;

            // Elapsed time is scaled by the game mode's ghost speed multiplier, which changes
            // travel speed without touching segment times.
            timeSincePreviusTarget += Time.deltaTime * CGame.gameMode.GhostSpeedMultiplier;

            pathProgress = timeSincePreviusTarget/currentSegmentTime;

            // Within 20 units of the target point, the sprite is turned once toward the following
            // segment so it faces the new direction on arrival; after the last point the next
            // index is 0.
            if(Vector2.Distance(transform.position, new Vector2((float)(path[currentTarget].x*Level.blockSize), (float)(path[currentTarget].y*Level.blockSize))) < 20f) {
                int from = currentTarget;
                int to = 0;
                if(currentTarget != path.Count-1) {//mod doesnt give result -1 with negative biggest number
                    to = currentTarget+1;
                }
                if(!spriteUpdated) {
                    UpdateSpriteAnim(from, to);
                }
            }
            // Time left over past the segment end carries into the next segment, and the target
            // index wraps from the last point to 0, so the path loops. Example: with 4 points,
            // target 3 is followed by target 0.
            if(pathProgress >= 1) {
                pathProgress=0;
                timeSincePreviusTarget -= currentSegmentTime;
                previusTarget = currentTarget;
                if (currentTarget == path.Count - 1)
                {//mod doesnt give result -1 with negative biggest number
                    currentTarget = 0;
                }
                else
                {
                    currentTarget++;
                }
                spriteUpdated = false;
                currentSegmentTime = Vector2.Distance(new Vector3((float)(path[previusTarget].x*Level.blockSize), (float)(path[previusTarget].y*Level.blockSize), 0f),
                                                      new Vector3((float)(path[currentTarget].x*Level.blockSize), (float)(path[currentTarget].y*Level.blockSize), 0f)) / (_actSpeed * (1+ratio));
                // The new pink speed is rolled after the next segment's time was already computed,
                // so it takes effect from the segment after that.
                if (type == eElementType.Character_Enemy_Ghost_Pink)
                {
                    _actSpeed = UnityEngine.Random.Range(minSpeed, maxSpeed);
                    UpdateTrailParams();
                }
            }
            this.transform.position = Vector3.Lerp(new Vector3((float)(path[previusTarget].x*Level.blockSize), (float)(path[previusTarget].y*Level.blockSize), 0.0f),
                                                    new Vector3((float)(path[currentTarget].x*Level.blockSize), (float)(path[currentTarget].y*Level.blockSize), 0.0f),
                                                    pathProgress);
        }
    }
}
