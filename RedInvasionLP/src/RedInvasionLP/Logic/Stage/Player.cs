/*
 * Runs one local player's part of a stage: cursor movement, money and lives, a held care package,
 * and a state machine over PlayerStates. Update is called per frame and does nothing unless the
 * stage is Playing. In the three map states it first moves the cursor, then it handles at most one
 * button press according to the current state. Turret choice goes through a purchase menu reached
 * by events: entering PurchaseMenu raises OnShowTurretPurchaseScreen, and leaving it calls
 * OnHideTurretPurchaseScreen, whose returned type is what BuildMode places. Money changes and cell
 * actions are reported to the stage through ActionPerformed with signed amounts.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Quasar.Input;
using Quasar.Global;
using Quasar;

namespace RedInvasionLP.Logic.Stage
{
    class Player
    {
        /// <summary>
        /// Playing moves the cursor freely. BuildMode places the selected turret type.
        /// ActivateCarePackageMode aims a held care package. PurchaseMenu waits for the menu to
        /// close.
        /// </summary>
        public enum PlayerStates
        {
            Playing,
            BuildMode,
            ActivateCarePackageMode,
            PurchaseMenu,
        }

        PlayerStates state;

        /// <summary>
        /// state
        /// </summary>
        public PlayerStates State
        {
            get { return state; }
        }

        Stage stage;
        PlayerIndex owner;

        /// <summary>
        /// owner
        /// </summary>
        public PlayerIndex Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// Each event has a private backing delegate with explicit add and remove, so outside code
        /// can subscribe but only Player raises it.
        /// </summary>
        event Action showTurretPurchaseScreen;

        public event Action OnShowTurretPurchaseScreen
        {
            add { showTurretPurchaseScreen += value; }
            remove { showTurretPurchaseScreen -= value; }
        }

        /// <summary>
        /// Handlers return the chosen turret type; with several subscribers only the last result is
        /// used. Turret.TurretTypes.Count means nothing was chosen.
        /// </summary>
        event Func<Turret.TurretTypes> hideTurretPurchaseScreen;

        public event Func<Turret.TurretTypes> OnHideTurretPurchaseScreen
        {
            add { hideTurretPurchaseScreen += value; }
            remove { hideTurretPurchaseScreen -= value; }
        }

        /// <summary>
        /// Raised with true when the cell itself cannot take a turret, and with false when the cell
        /// is fine but the purchase still failed.
        /// </summary>
        event Action<bool> cantPlacePurchaseTurret;

        public event Action<bool> OnCantPlacePurchaseTurret
        {
            add { cantPlacePurchaseTurret += value; }
            remove { cantPlacePurchaseTurret -= value; }
        }

        DefaultXboxGamepadGroup inputGroup;

        Vector2 cursorPoint;

        /// <summary>
        /// cursor point
        /// </summary>
        public Vector2 CursorPoint
        {
            get { return cursorPoint; }
        }

        /// <summary>
        /// Rounds each coordinate, measured in cells, to the nearest integer: a cursor 1.4 cells
        /// across is in column 1, and one 1.6 cells across is in column 2.
        /// </summary>
        public Int2 CurrentCell
        {
            get
            {
                return new Int2((int)Math.Round(cursorPoint.X / GameGlobals.CellSize), (int)Math.Round(cursorPoint.Y / GameGlobals.CellSize));
            }
        }               

        int money;

        /// <summary>
        /// money
        /// </summary>
        public int Money
        {
            get { return money; }
        }

        public void IncMoney(int value)
        {
            money += value;
        }

        public void DecMoney(int value)
        {
            money -= value;
        }

        int lives;

        /// <summary>
        /// lives
        /// </summary>
        public int Lives
        {
            get { return lives; }
        }

        bool hasCarePackage;

        /// <summary>
        /// hasCarePackage
        /// </summary>
        public bool HasCarePackage
        {
            get { return hasCarePackage; }
        }

        CarePackages packageType;

        /// <summary>
        /// packageType
        /// </summary>
        public CarePackages CarePackageType
        {
            get { return packageType; }
        }

        Turret.TurretTypes selectedTurretType = Turret.TurretTypes.Standard;

        /// <summary>
        /// selectedTurretType
        /// </summary>
        public Turret.TurretTypes SelectedTurretType
        {
            get { return selectedTurretType; }
        }        

        /// <summary>
        /// Player-tuned cursor speed factor, changed with the aim stick's Y axis and kept between
        /// 0.5 and 1.5.
        /// </summary>
        float cursorSpeedMod = 1f;

        /// <summary>
        /// The smoothed speed actually applied. It starts at twice the base speed and eases toward
        /// CursorSpeed times cursorSpeedMod, so the cursor starts fast and slows over the first
        /// frames.
        /// </summary>
        Vector2 currentCursorSpeed = GameGlobals.CursorSpeed * 2;

        /// <summary>
        /// Stays null until SetCameraTransform is called; until then the stick moves the cursor
        /// along the map's X and Y axes.
        /// </summary>
        Transform cameraTransform;

        /// <summary>
        /// Registers a gamepad input group for this player with a radial dead zone, takes the
        /// starting money and lives from the level definition, and puts the cursor at the centre of
        /// the map.
        /// </summary>
        public Player(Stage stage, PlayerIndex playerIndex)
        {
            this.stage = stage;
            owner = playerIndex;            

            inputGroup = (DefaultXboxGamepadGroup)InputManager.Instance.CreateXboxGamepadGroup(playerIndex);
            inputGroup.SetDeadZone(new Gamepad.DeadZoneSetting(Gamepad.DeadZoneTypes.RADIAL, 0.25f, 0.20f));
            InputManager.Instance.AddInputGroup(inputGroup);      

            money = stage.LevelDefinition.InitialMoney;
            lives = stage.LevelDefinition.InitialLives;            
            
            cursorPoint = stage.Map.Size * GameGlobals.CellSize * 0.5f;
        }

        public void SetCameraTransform(Transform cameraTransform)
        {
            this.cameraTransform = cameraTransform;
        }

        public void SetStartingData(int money, int lives)
        {
            
        }

        /// <summary>
        /// Returns the factor cursorSpeedMod, not a speed in map units.
        /// </summary>
        public float CursorSpeed
        {
            get { return cursorSpeedMod; }
        }

        public void Update()
        {
            // Outside the stage's Playing state no input is read, so the cursor and the player
            // state stay as they are.
            if (stage.StageState == StageState.Playing)
            {            
                if (state == PlayerStates.Playing || state == PlayerStates.BuildMode
                    || state == PlayerStates.ActivateCarePackageMode)
                {
                    Axis2InputState axis2InputState = inputGroup.GetInputState<Axis2InputState>(
                        (int)RedInvasion.RIDaltaza360InputBinding.InputValues.MOVE);

                    Vector2 v = inputGroup.Movement();

                    Vector2 previousDir = axis2InputState.PreviousDirection;
                    Vector2 currentDir = axis2InputState.Direction;

                    float aimY = inputGroup.Aim().Y;
                    if (aimY != 0)
                    {
                        // A positive aim Y lowers the factor and a negative one raises it, by one
                        // unit per second at full deflection. Half a second at +1 takes it from 1
                        // to 0.5, where the clamp stops it.
                        cursorSpeedMod = GameMath.Clamp(0.5f, 1.5f, cursorSpeedMod -
                            (aimY * Timer.DefaultTimer.LastIntervalSeconds));
                    }

                    // Moves 10% of the way toward the target on each update, so the smoothing
                    // depends on frame rate rather than elapsed time.
                    currentCursorSpeed = Vector2.Lerp(currentCursorSpeed, GameGlobals.CursorSpeed * cursorSpeedMod, 0.1f);

                    // Caps the stick vector at length 1 so diagonals are no faster than straight
                    // moves, while partial deflection still gives slower movement.
                    if (v.Length() > 1)
                    {
                        v.Normalize();
                    }

                    Vector2 cursorXVector = Vector2.UnitX;
                    Vector2 cursorYVector = Vector2.UnitY;

                    // Projects the camera's X and Y axes onto the ground plane as (X, -Z), so the
                    // stick moves the cursor along the camera's directions. An axis whose
                    // projection has zero length is left unnormalized.
                    if (cameraTransform != null)
                    {
                        Vector3 camXVector = cameraTransform.XVector;
                        Vector3 camYVector = cameraTransform.YVector;

                        cursorXVector = new Vector2(camXVector.X, -camXVector.Z);
                        if (!GameMath.ZeroLength(cursorXVector))
                        {
                            cursorXVector.Normalize();
                        }

                        cursorYVector = new Vector2(camYVector.X, -camYVector.Z);
                        if (!GameMath.ZeroLength(cursorYVector))
                        {
                            cursorYVector.Normalize();
                        }
                    }

                    v = cursorXVector * v.X + cursorYVector * v.Y;

                    // Keeps the cursor between the first and last cell positions, 0 to (Size - 1)
                    // * CellSize on each axis. Each update it moves by speed times the last
                    // frame's seconds.
                    cursorPoint = GameMath.Clamp(Vector2.Zero, (stage.Map.Definition.Size - Int2.One) * GameGlobals.CellSize, 
                        cursorPoint + v * currentCursorSpeed * 
                        Timer.DefaultTimer.LastIntervalSeconds);
                    
                    Int2 cell = new Int2((int)Math.Round(cursorPoint.X / GameGlobals.CellSize), (int)Math.Round(cursorPoint.Y / GameGlobals.CellSize));

                    cell = Int2.Clamp(Int2.Zero, stage.Map.Size - Int2.One, cell);

                    // With no stick input, the cursor moves 7% of the way toward its current
                    // cell's position on each update, so it settles on the grid.
                    if (v == Vector2.Zero)
                    {
                        cursorPoint = Vector2.Lerp(cursorPoint, CurrentCell * GameGlobals.CellSize, 0.07f);
                    }

                    // The left trigger speeds the stage up: released gives timescale 1, and fully
                    // pressed gives 1 + 5 = 6.
                    float l2 = inputGroup.GetTriggerValue((int)RedInvasion.RIDaltaza360InputBinding.InputValues.L2);
                    stage.SetTimescale(1f + l2 * 5f, false);
                }

                switch (state)
                {
                    case PlayerStates.Playing:
                        #region Playing

                        // The else-if chain handles only one button per update, in the priority
                        // right trigger, A, Y, X.
                        if (inputGroup.RightTrigger())
                        {
                            ShowPurchaseMenu();
                        }
                        else if (inputGroup.ButtonA())
                        {                            
                            // On a turret, A gathers from a solar plant or upgrades any other
                            // turret that accepts upgrades. On an empty cell it picks up a care
                            // package if there is one, and only otherwise opens the purchase menu,
                            // when a turret can be placed there.
                            if (stage.Map.IsTurretPlaced(CurrentCell))
                            {
                                Turret turret = stage.Map.GetTurret(CurrentCell);
                                if (turret.IsSolarPlant)
                                {
                                    int gatheredResources;
                                    if (turret.GatherResources(this, out gatheredResources))
                                    {
                                        Gamepad.Instance(owner).vibrateFor(0.5f, 0.5f, 250);
                                        stage.ActionPerformed(turret.Cell, gatheredResources);
                                    }
                                }
                                else if (turret.CanApplyUpgrades)
                                {
                                    UpgradeTurret(turret);
                                }
                            }
                            else
                            {
                                CarePackages type;
                                int index;
                                if (stage.Map.IsCarePackageAvailable(CurrentCell, out type, out index))
                                {
                                    PickCarePackage(index, type);
                                }
                                else if(stage.Map.CanPlaceTurret(CurrentCell))
                                {
                                    ShowPurchaseMenu();
                                }
                            }
                        }
                        else if (inputGroup.ButtonY())
                        {
                            if (stage.Map.IsTurretPlaced(CurrentCell))
                            {
                                SellTurret(CurrentCell);
                            }
                        }
                        else if (inputGroup.ButtonX())
                        {
                            // Money and SpyPlane packages take effect at once and are used up.
                            // Every other type switches to ActivateCarePackageMode so a target
                            // cell can be chosen.
                            if (hasCarePackage)
                            {
                                switch (packageType)
                                {
                                    case CarePackages.Money:
                                        IncMoney(GameGlobals.CarePackageMoneyAmount);
                                        stage.ActionPerformed(CurrentCell, GameGlobals.CarePackageMoneyAmount);
                                        hasCarePackage = false;
                                        break;
                                    case CarePackages.SpyPlane:
                                        stage.CarePackageSpyPlane();
                                        hasCarePackage = false;
                                        break;
                                    default:
                                        state = PlayerStates.ActivateCarePackageMode;
                                        break;
                                }
                            }
                        }
						#endregion
                        break;
                    case PlayerStates.BuildMode:
						#region BuildMode
                        if (inputGroup.RightTrigger())
                        {
                            ShowPurchaseMenu();
                        }
                        else if (inputGroup.ButtonB())
                        {
                            state = PlayerStates.Playing;
                        }
                        else if (inputGroup.ButtonA())
                        {
                            bool valid = stage.Map.CanPlaceTurret(CurrentCell);

                            // After a successful purchase the state stays BuildMode, so more
                            // turrets of the selected type can be placed. A failure reports
                            // whether the cell was the cause and rumbles the pad.
                            if (valid && PurchaseTurret(CurrentCell, selectedTurretType))
                            {
                                
                            }
                            else
                            {      
                                if (cantPlacePurchaseTurret != null)
                                {
                                    cantPlacePurchaseTurret(!valid);
                                }
                                Gamepad.Instance(owner).vibrateFor(0.5f, 0.5f, 250);                              
                            }
                        }
						#endregion
                        break;
                    case PlayerStates.ActivateCarePackageMode:
						#region ActivateCarePackageMode
                        // A fires the package at the cursor cell and uses it up. B only leaves the
                        // mode, so the package stays held.
                        if (inputGroup.ButtonA())
                        {
                            switch (packageType)
                            {
                                case CarePackages.AirStrike:
                                    stage.CallAirStrike(CurrentCell);
                                    Gamepad.Instance(owner).vibrateFor(0.8f, 0.8f, 1500);
                                    break;
                                case CarePackages.Bombardment:
                                    stage.CallBombardment(CurrentCell);
                                    break;
                                case CarePackages.EMP:
                                    stage.CallEMP(CurrentCell);
                                    Gamepad.Instance(owner).vibrateFor(0.8f, 0.8f, 350);
                                    break;
                                case CarePackages.Experience:
                                    stage.CallExperience(CurrentCell);
                                    Gamepad.Instance(owner).vibrateFor(0.5f, 0.5f, 250);
                                    break;
                            }

                            state = PlayerStates.Playing;
                            hasCarePackage = false;
                        }
                        else if (inputGroup.ButtonB())
                        {
                            state = PlayerStates.Playing;
                        }
						#endregion
                        break;
                    case PlayerStates.PurchaseMenu:
						#region PurchaseMenu
                        // Releasing the right trigger or pressing A confirms the menu choice, and
                        // B cancels. The time scale is held at 1 here because the left-trigger
                        // code above does not run in this state.
                        if (inputGroup.RightTriggerReleased() || inputGroup.ButtonA())
                        {
                            HidePurchaseMenu(true);
                        }
                        else if (inputGroup.ButtonB())
                        {
                            HidePurchaseMenu(false);
                        }
                        stage.SetTimescale(1f, false);
						#endregion
                        break;
                }
            }
        }

        /// <summary>
        /// The price for the turret's type and current upgrade level is read before ApplyUpgrade
        /// and reported to the stage as a negative amount. A refused upgrade goes to
        /// TurretNotUpgraded. This method does not change money itself, and in both cases the
        /// player returns to Playing.
        /// </summary>
        void UpgradeTurret(Turret turret)
        {
            int cost = GameGlobals.UpgradePrice(turret.TurretType,
                turret.UpgradeLevel);

            if (turret.ApplyUpgrade())
            {
                Gamepad.Instance(owner).vibrateFor(0.5f, 0.5f, 250);
                stage.ActionPerformed(turret.Cell, -cost);
            }
            else
            {
                stage.TurretNotUpgraded(turret);
            }

            state = PlayerStates.Playing;
        }

        /// <summary>
        /// Picking a package replaces any package already held. Random is resolved to a value below
        /// CarePackages.Random, and a SpyPlane result becomes EMP on levels without stealth
        /// enemies. The resolved type is stored in the field, because the parameter shadows it, and
        /// reported to the stage.
        /// </summary>
        void PickCarePackage(int cpIndex, CarePackages packageType)
        {
            hasCarePackage = true;

            if (packageType == CarePackages.Random)
            {
                packageType = (CarePackages)GameMath.Random.Next((int)CarePackages.Random);

                if (packageType == CarePackages.SpyPlane && !stage.LevelDefinition.HasStealthEnemies)
                {
                    packageType = CarePackages.EMP;
                }
            }

            this.packageType = packageType;

            stage.CarePackagePicked(cpIndex, packageType);
            Gamepad.Instance(owner).vibrateFor(0.5f, 0.5f, 250);
        }

        void ShowPurchaseMenu()
        {
            state = PlayerStates.PurchaseMenu;

            if (showTurretPurchaseScreen != null)
            {
                showTurretPurchaseScreen();
            }
        }

        /// <summary>
        /// Confirmed: the returned type becomes the selection, and Count sends the player back to
        /// Playing. With no subscriber, the previous selection is used again. Cancelled: the menu
        /// is still closed through the event, but its result is discarded.
        /// </summary>
        void HidePurchaseMenu(bool valid)
        {
            if (valid)
            {
                if (hideTurretPurchaseScreen != null)
                {
                    selectedTurretType = hideTurretPurchaseScreen();
                }

                if (selectedTurretType != Turret.TurretTypes.Count)
                {
                    state = PlayerStates.BuildMode;
                }
                else
                {
                    state = PlayerStates.Playing;
                }
            }
            else
            {
                state = PlayerStates.Playing;
                if (hideTurretPurchaseScreen != null)
                {
                    hideTurretPurchaseScreen();
                }
            }
        }

        /// <summary>
        /// True only when the player can afford the turret type and the map allows a turret on the
        /// cell.
        /// </summary>
        public bool CanPlaceTurret(Int2 cellPosition, Turret.TurretTypes turretType)
        {
            if(money < GameGlobals.TurretPrice(turretType))
            {
                return false;
            }

            if (!stage.Map.CanPlaceTurret(cellPosition))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Charges the price, reports it as a negative amount and places the turret. Returns false
        /// with nothing changed when the turret cannot be placed.
        /// </summary>
        private bool PurchaseTurret(Int2 cellPosition, Turret.TurretTypes turretType)
        {
            if (!CanPlaceTurret(cellPosition, turretType))
            {
                return false;
            }

            int price = GameGlobals.TurretPrice(turretType);

            DecMoney(price);
            stage.ActionPerformed(cellPosition, -price);
            stage.PlaceTurret(cellPosition, turretType, false);
            Gamepad.Instance(owner).vibrateFor(0.5f, 0.5f, 250);
            return true;
        }

        /// <summary>
        /// Works only on a turret that exists and can be sold. Credits the sell price for its type
        /// and upgrade level, reports it as a positive amount, then removes the turret through the
        /// stage.
        /// </summary>
        private bool SellTurret(Int2 cellPosition)
        {
            Turret turret = stage.Map.GetTurret(CurrentCell);
            if (turret != null && turret.CanBeSold)
            {
                Gamepad.Instance(owner).vibrateFor(0.5f, 0.5f, 250);
                int sellPrice = GameGlobals.SellPrice(turret.TurretType, turret.UpgradeLevel);
                IncMoney(sellPrice);
                stage.ActionPerformed(cellPosition, sellPrice);
                stage.SellTurret(turret);
                return true;
            }

            return false;
        }        

        /// <summary>
        /// Lives never go below 0: with 3 lives, losing 5 leaves 0. LoseGame is called on every
        /// call that leaves lives at 0, including calls made after lives first reached 0.
        /// </summary>
        public void LoseLives(int amount)
        {
            lives = Math.Max(lives - amount, 0);

            Gamepad.Instance(owner).vibrateFor(0.7f, 0.7f, 500);

            if (lives == 0)
            {
                stage.LoseGame();
            }
        }
    }
}
