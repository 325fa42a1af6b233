/*
 * Runs a popup that lists the player's owned cars, then empty slots, then a final locked purchase
 * slot, in a recycled scroll view, and lets the player pick, favourite and sort them. SetupWindow
 * finds the UI objects, wires the sort buttons and the close area, builds _carData and sorts it.
 * WindowReady waits in a coroutine until the scroll view has bound rows into _itemCache, then
 * selects the car that was active when the window opened. A car click queues a
 * PendingCarAssignment, which Update commits once CarSelectionDelay has passed; a back press
 * commits it at once and closes only after the garage reports the respawn. Sorting reorders
 * _carData in place, rebuilds the rows and refreshes the sort arrows and labels over several
 * frames while a UI blocker is held.
 */
using EB;
using System;

using System.Collections;
using CYRIRIO.Scripts.Flow;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class CarSelect_Popup : Window
{

    /// <summary>
    /// Seconds between a selection and committing it. SetPendingCarAssignment adds it to the
    /// current realtime, so a pick at t=10.0 commits in the first Update at or after t=11.0, and
    /// further picks before then only replace the pending car.
    /// </summary>
    public const float CarSelectionDelay = 1f;

    private string _selectedCarId = string.Empty;
    /// <summary>
    /// Static so the static sort helpers can read it. SetupWindow captures it as the car that was
    /// active on open; it marks that car's item data and sorts that car ahead of the others.
    /// </summary>
    static string _originalCarId;

    private enum SortType
    {
        Performance,
        Manufacturer
    }

    /// <summary>
    /// A selection not yet written to the profile: the car id, its recipe hash (0 when the car
    /// record is not found), and the realtime at which it becomes due.
    /// </summary>
    private class PendingCarAssignment
    {
        public string carId;
        public int carHash;
        public float selectTimestamp;
    }


    TweenPosition _panelTransition;

    /// <summary>
    /// One entry per owned car, then empty entries up to the slot maximum, then one locked purchase
    /// entry; the sorts reorder this list.
    /// </summary>
    List<CarSelectItem.ItemData> _carData;

    CarSelectItem _selectedItem;

    PendingCarAssignment _pendingCarAssignment;

    /// <summary>
    /// Maps each pooled scroll row to its CarSelectItem, so click and favourite callbacks are
    /// hooked once per row even as rows are reused for other data.
    /// </summary>
    Dictionary<GameObject, CarSelectItem> _itemCache;

    DynamicScrollView _dynamicScrollView;

    UICenterOnInputHandler _centerScrollViewOnInputHandler;

    SortType _sortType;
    /// <summary>
    /// -1 is the default direction and +1 the reversed one. It is static because the comparers are
    /// static, and it scales only the final tie-breakers, never the in-use, locked, original-car or
    /// favourite tiers.
    /// </summary>
    static int _sortDirection = -1;

    /// <summary>
    /// Set when the controller recenter finishes; CompleteWindowInitialization waits on it before
    /// completing when a controller is active.
    /// </summary>
    bool _centeredOnActiveCar = false;
    /// <summary>
    /// Set by OnBackClicked when a pending car still has to be applied, so the window closes on the
    /// respawn broadcast instead of at once.
    /// </summary>
    bool _closeWindowAfterCarSpawn = false;

    /// <summary>
    /// Spring strength saved before it is forced to 999 for the opening recenter;
    /// CenterOnSelectedItemComplete restores it.
    /// </summary>
    float  _oldSpringStrength;

    public override void HandleBroadcastEvent(string eventName, object parameter)
    {
        base.HandleBroadcastEvent(eventName, parameter);

        // Pairs with CheckForPendingCarAssignment, which adds the SpawnCar blocker when it sets
        // the active car; the blocker is removed here once the garage reports the respawn.
        if (eventName == "GarageRespawnCarComplete")
        {
            BusyBlockerManager.Instance.RemoveBlocker(FastBlockerFlag.SpawnCar);
            UIAudioManager.Instance.PlayAudio("ff7_ui_car_switch");
            if (_closeWindowAfterCarSpawn)
            {
                CloseWindow();
            }
        }
    }

    protected override void SetupWindow()
    {
        // Each opening starts in the default direction, while _sortType is an instance field left
        // at its default, Performance.
        _sortDirection = -1;

        _selectedItem = null;

        _selectedCarId = string.Empty;

        _originalCarId = Profile.Instance.ActiveCarId;
        
        var transitionHolder = EB.Util.GetObjectExactMatch(this.gameObject, "TransitionHolder");
        _panelTransition = EB.Util.FindComponent<TweenPosition>(transitionHolder);
        
        var eventListener = EB.Util.FindComponentUnder< UIEventListener>(gameObject, "SortByManufacturer");

        // Pressing the active sort again flips the direction; switching to the other sort keeps
        // the current direction. The performance button below follows the same rule.
        eventListener.onClick += (go) =>
        {
            if (_sortType == SortType.Manufacturer)
            {
                _sortDirection = _sortDirection * (-1);
            }
            _sortType = SortType.Manufacturer;
            SortByManufacturer();
        };

        eventListener = EB.Util.FindComponentUnder<UIEventListener>(gameObject, "SortByPerformance");

        eventListener.onClick += (go) =>
        {
            if (_sortType == SortType.Performance)
            {
                _sortDirection = _sortDirection * (-1);
            }
            _sortType = SortType.Performance;
            SortByPerformance();
        };

        // The box collider under InputCatcher acts as a close area and takes the same path as
        // OnBackClicked.
        var inputCatcher = EB.Util.GetObjectExactMatch(this.gameObject, "InputCatcher");
        var collider = EB.Util.FindComponent<BoxCollider>(inputCatcher);
        GameObject closeButton = collider.gameObject;

        UIEventListener.Get(closeButton).onClick += (go) => 
        {
            OnBackClicked();
        };

        var scrollViewObj = EB.Util.GetObjectExactMatch(gameObject, "DynamicScrollView");

        _centerScrollViewOnInputHandler = EB.Util.FindComponent<UICenterOnInputHandler>(scrollViewObj);

        // With a controller, the near-instant spring makes the recenter snap, and onFinished marks
        // the window as centered; CenterOnSelectedItemComplete then restores the spring and
        // unhooks itself.
        if (FocusManager.Instance.ControllerEnabled)
        {
            _oldSpringStrength = _centerScrollViewOnInputHandler.springStrength;
            _centerScrollViewOnInputHandler.springStrength = 999f;
            _centerScrollViewOnInputHandler.onFinished += CenterOnSelectedItemComplete;
            _centerScrollViewOnInputHandler.Recenter();
        }

        // Must be found before MatchScrollViewToScreenWidth and InitializeCarElements, which both
        // use it.
        _dynamicScrollView = EB.Util.FindComponent<DynamicScrollView>(scrollViewObj);

        MatchScrollViewToScreenWidth();
        
        InitializeCarElements();

        UpdateCarCount();
    }

    protected override void WindowReady()
    {
        Coroutines.Run(CompleteWindowInitialization());
    }

    private IEnumerator CompleteWindowInitialization()
    {
        // Waits one frame, then until at least one row has been bound into _itemCache, since
        // SelectActiveCar finds the active car only through cached rows.
        yield return 1;

        while (_itemCache == null || _itemCache.Count < 1)
        {
            yield return 1;
        }

        SelectActiveCar();

        // If we're using a controller then sync the car background with the selected car
        while (!_centeredOnActiveCar && FocusManager.Instance.ControllerEnabled)
        {
            yield return 1;
        }
        
        // The base readiness call is held back until selection and, with a controller, centering
        // are done.
        base.WindowReady();
    }

    void SelectActiveCar()
    {
        // The null check skips empty and purchase entries. If the matching entry is not shown by
        // any cached row, nothing is selected.
        int index = _carData.FindIndex((item) => item.carRecord != null && item.carRecord.carId == _originalCarId);

        if (index != -1)
        {
            foreach (var item in _itemCache)
            {
                if (item.Value.itemData == _carData[index])
                {
                    SetSelectedItem(item.Value);
                }
            }
        }
    }

    /// <summary>
    /// New-car markers are cleared on every back press. A pick still waiting for its delay that
    /// differs from the active car is committed now, and closing waits for
    /// GarageRespawnCarComplete; otherwise the window closes directly.
    /// </summary>
    public virtual void OnBackClicked()
    {
        if (Profile.Instance != null)
        {
            Profile.Instance.ClearNewCars();
            if (_pendingCarAssignment != null && Profile.Instance.ActiveCarId != _pendingCarAssignment.carId)
            {
                _closeWindowAfterCarSpawn = true;
                CheckForPendingCarAssignment(true);
            }
            else
            {
                CloseWindow();
            }
        }
    }

    void HandleScrollViewDataAssignment(GameObjectItemPool.Item item)
    {
        CarSelectItem scrollItem;

        // A known row reuses its cached component; a new row gets its callbacks once, wrapped with
        // SafeAction for this window, and is cached. Either way it receives the data it now shows.
        if (_itemCache.ContainsKey(item.gameObject))
        {
            scrollItem = _itemCache[item.gameObject];
        }
        else
        {
            scrollItem = EB.Util.FindComponent<CarSelectItem>(item.gameObject);

            scrollItem.onClickCallback = EB.SafeAction.Wrap(this, () =>
            {
                OnCarClick(scrollItem);
            });

            scrollItem.onFavouriteCallback = EB.SafeAction.Wrap(this, () =>
            {
                OnCarFavourite(scrollItem);
            });
            _itemCache[item.gameObject] = scrollItem;
        }

        CarSelectItem.ItemData itemData = item.data as CarSelectItem.ItemData;
        scrollItem.SetData(itemData);
    }

    void MatchScrollViewToScreenWidth()
    {
        var panel = _dynamicScrollView.gameObject.GetComponent<UIPanel>();
        var backgroundObj = EB.Util.GetObjectExactMatch(this.gameObject, "ScrollerBackground");
        var widget = EB.Util.FindComponent<UIWidget>(backgroundObj);

        // Only the clip width (z) changes, taken from the background widget's width; the clip
        // centre and height are kept.
        var vectorClipRegion = panel.baseClipRegion;
        vectorClipRegion.z = widget.width;

        panel.baseClipRegion = vectorClipRegion;
    }

    void InitializeCarElements()
    {
        // The cache starts empty, and the data list and assign callback are both set before
        // Initialize is called.
        _itemCache = new Dictionary<GameObject, CarSelectItem>();

        GenerateCarData();

        _dynamicScrollView.assignItemData = SafeAction.Wrap<GameObjectItemPool.Item>(this, HandleScrollViewDataAssignment);
        _dynamicScrollView.Initialize();

        DoSort();
    }

    void GenerateCarData()
    {
        _carData = new List<CarSelectItem.ItemData>();

        foreach (var car in OwnedCarsManager.Instance.OwnedCars)
        {
            _carData.Add(new CarSelectItem.ItemData(car, car.carId == _originalCarId));
        }

        // With 3 owned cars and a maximum of 5, this adds 2 empty entries, and the purchase entry
        // makes 6 in all.
        while (_carData.Count < OwnedCarsManager.Instance.MaxOwnedCars)
        {
            // empty slot
            _carData.Add(new CarSelectItem.ItemData(null, false));
        }

        // the final "buy more" slot
        _carData.Add(new CarSelectItem.ItemData(null, false, true));

        _dynamicScrollView.itemData = _carData;
    }
    
    void OnCarClick(CarSelectItem clickedItem)
    {
        if (clickedItem != null)
        {
            // A slot with a car is selected; a slot without a car opens the purchase popup when
            // locked or the gacha prompt when not. A car record with an empty id is ignored.
            if (clickedItem.itemData.carRecord != null &&
                !string.IsNullOrEmpty(clickedItem.itemData.carRecord.carId))
            {
                SetSelectedItem(clickedItem);
            }
            else if (clickedItem.itemData.carRecord == null)
            {
                if (clickedItem.itemData.isLocked)
                {
                    OnLockedItemClicked(clickedItem);
                }
                else
                {
                    OnEmptyItemClicked(clickedItem);
                }
            }
        }
    }

    void OnCarFavourite(CarSelectItem clickedItem)
    {
        ToggleFavouriteCar(clickedItem);
    }

    bool IsValidCarSelected()
    {
        return _selectedItem != null && _selectedItem.itemData != null && _selectedItem.itemData.carRecord != null;
    }
    
    /// <summary>
    /// Centers the scroll view on the row, tells the other windows about the selection and queues
    /// it; SetPendingCarAssignment drops it if that car is already active.
    /// </summary>
    void SetSelectedItem(CarSelectItem clickedItem)
    {
        _selectedItem = clickedItem;

        _selectedCarId = _selectedItem.itemData.carRecord.carId;

        if (_selectedItem != null)
        {
            _centerScrollViewOnInputHandler.CenterOn(_selectedItem.transform);
        }

        bool carSet = IsValidCarSelected();

        if (carSet)
        {
            string selectedCarId = _selectedItem.itemData.carRecord.carId;
            WindowManager.Instance.BroadcastToWindows("CarSelect_NewSelection", selectedCarId);
            
            SetPendingCarAssignment(selectedCarId);
        }
        else
        {
            WindowManager.Instance.BroadcastToWindows("CarSelect_ClearSelection");
        }
    }

    /// <summary>
    /// When the purchase popup reports back, the data list is rebuilt from the current slot
    /// maximum, the scroll view reinitialized, the current sort reapplied and the labels refreshed.
    /// </summary>
    void OnLockedItemClicked(CarSelectItem clickedItem)
    {
        // the car select is open, bring up the purchase popup.
        WindowManager.Instance.Open(FastWindowLayer.Popup, "PurchaseCarSlot_Popup", null, SafeAction.Wrap<WindowManager.WindowInfo>(this, (info) =>
        {
            GenerateCarData();
            _dynamicScrollView.Initialize();
            DoSort();
            SetupInfo();
        }));
    }

    /// <summary>
    /// Index 0 is the first button; any other answer leaves the windows as they are. Accepting
    /// closes every screen and popup before opening the gacha screen.
    /// </summary>
    void OnEmptyItemClicked(CarSelectItem clickedItem) 
    {
        // No car in this slot, take them to the gacha
        Generic_Popup.Open(
            "ID_UI_CAR_SLOT_GET_CAR_TITLE",
            "ID_UI_CAR_SLOT_GET_CAR_DESC",
            false, 
            new string[]{ "ID_UI_YES", "ID_UI_NO" }, 
            SafeAction.Wrap<int>(this, (index) => 
                {
                    // YES
                    if (index == 0)
                    {
                        // Close any windows that are open already
                        WindowManager.Instance.CloseAll(FastWindowLayer.Screen);
                        WindowManager.Instance.CloseAll(FastWindowLayer.Popup);

                        // Open the gacha screen
                        WindowManager.Instance.Open(FastWindowLayer.Screen, "Gacha_Screen", null);
                    }
                }));
    }

    void CenterOnSelectedItemComplete()
    {
        _centeredOnActiveCar = true;
        _centerScrollViewOnInputHandler.springStrength = _oldSpringStrength;
        _centerScrollViewOnInputHandler.onFinished -= CenterOnSelectedItemComplete;
    }

    /// <summary>
    /// Re-selecting the active car cancels any pending change. Otherwise the same object is reused
    /// and its due time pushed out, so quickly clicking through several cars commits only the last
    /// one, one delay after the last click.
    /// </summary>
    void SetPendingCarAssignment(string carId)
    {
        // Do not set when selecting the same as active
        if (carId == Profile.Instance.ActiveCarId)
        {
            _pendingCarAssignment = null;
            return;
        }

        // Only update when selecting different cars
        if (_pendingCarAssignment == null)
        {
            _pendingCarAssignment = new PendingCarAssignment();
        }

        _pendingCarAssignment.carId = carId;
        OwnedCarsManager.CarRecord ownedCar = OwnedCarsManager.Instance.GetCar(carId);
        _pendingCarAssignment.carHash = ownedCar != null ? ownedCar.recipe.hash : 0;
        _pendingCarAssignment.selectTimestamp = Time.realtimeSinceStartup + CarSelectionDelay;
    }
    
    /// <summary>
    /// Needs an item holding a car. After the profile's favourite flag flips, the rows are rebuilt
    /// and the list resorted so the car moves into or out of the favourite tier.
    /// </summary>
    void ToggleFavouriteCar(CarSelectItem item)
    {
        if (Profile.Instance.IsFavouriteCar(item.itemData.carRecord.carId))
        {
            Profile.Instance.RemoveFavouriteCar(item.itemData.carRecord.carId);
        }
        else
        {
            Profile.Instance.AddFavouriteCar(item.itemData.carRecord.carId);
        }
        _dynamicScrollView.RecreateScrollView(false);
        DoSort();
    }

    /// <summary>
    /// Only the active sort's arrow is shown; both arrows stay unflipped for direction -1 and flip
    /// horizontally for +1. The UiAnimation blocker added at the end is removed by
    /// CompleteInfoSetup after its last frame.
    /// </summary>
    void SetupInfo()
    {
        var infoObj = EB.Util.GetObjectExactMatch(this.gameObject, "InfoAlignment");
        var manGO = EB.Util.GetObjectExactMatch(infoObj, "SortArrowManufacturer");
        var manSprite = EB.Util.FindComponent<UISprite>(manGO);
        manGO.SetActive(_sortType == SortType.Manufacturer);

        manSprite.flip=  _sortDirection < 0 ? UISprite.Flip.Nothing : UISprite.Flip.Horizontally;

        var perfGO = EB.Util.GetObjectExactMatch(infoObj, "SortArrowPerformance");
        var perfSprite = EB.Util.FindComponent<UISprite>(perfGO);

        perfSprite.flip = _sortDirection < 0 ? UISprite.Flip.Nothing : UISprite.Flip.Horizontally;

        perfGO.SetActive(_sortType == SortType.Performance);

        EB.UIUtils.SetLabelContents(infoObj, "LabelCarCount", EB.Localizer.Format("ID_UI_CAR_SLOT_COUNT", OwnedCarsManager.Instance.OwnedCars.Count, OwnedCarsManager.Instance.MaxOwnedCars));

        var tabObj = EB.Util.GetObjectExactMatch(this.gameObject, "Tab");
        EB.UIUtils.SetLabelContents(tabObj, "CarCountLabel", EB.Localizer.Format("ID_UI_CAR_SLOT_COUNT", OwnedCarsManager.Instance.OwnedCars.Count, OwnedCarsManager.Instance.MaxOwnedCars));

        bool isGarageFull = OwnedCarsManager.Instance.IsFull();

        var fullObj = EB.Util.GetObjectExactMatch(this.gameObject, "GarageFullContainer");
        fullObj.SetActive(isGarageFull);

        BusyBlockerManager.Instance.AddBlocker(FastBlockerFlag.UiAnimation);

        Coroutines.Run(CompleteInfoSetup());
    }

    /// <summary>
    /// Repositions the alignment groups from inner to outer, one frame apart, so each outer group
    /// lays out children already placed, and sets singleFrameUpdate on the panel between steps.
    /// Components that are not found are skipped.
    /// </summary>
    private IEnumerator CompleteInfoSetup()
    {
        var infoContainer = EB.Util.GetObjectExactMatch(this.gameObject, "InfoAlignment");
        var infoPanel = EB.Util.FindComponentUpwards<UIPanel>(infoContainer);

        yield return 1;

        var manSort = EB.Util.FindComponentUnder<AlignUIElements>(infoContainer, "SortByManufacturer");
        if (manSort != null)
        {
            manSort.Reposition();
        }

        var perfSort = EB.Util.FindComponentUnder<AlignUIElements>(infoContainer, "SortByPerformance");
        if (perfSort != null)
        {
            perfSort.Reposition();
        }

        if (infoPanel != null)
        {
            infoPanel.singleFrameUpdate = true;
        }

        yield return 1;

        var sortAlign = EB.Util.FindComponentUnder<AlignUIElements>(infoContainer, "SortingAlignment");
        if (sortAlign != null)
        {
            sortAlign.Reposition();
        }

        if (infoPanel != null)
        {
            infoPanel.singleFrameUpdate = true;
        }

        yield return 1;

        var infoAlign = EB.Util.FindComponentUnder<AlignUIElements>(infoContainer, "InfoAlignment");
        if (infoAlign != null)
        {
            infoAlign.Reposition();
        }

        yield return 1;

        if (infoPanel != null)
        {
            infoPanel.singleFrameUpdate = true;
        }

        BusyBlockerManager.Instance.RemoveBlocker(FastBlockerFlag.UiAnimation);
    }

    /// <summary>
    /// Gives -1 for the car active on open and 0 otherwise. Subtracting two of these gives -1 when
    /// only x is that car (x first), +1 when only y is, and 0 otherwise; IsFavourite and
    /// IsSlotInUse work the same way.
    /// </summary>
    static int IsOriginallySelectedCar(string carId)
    {
        if (_originalCarId == carId)
        {
            return -1;  // then x first.
        }
        return 0;
    }

    /// <summary>
    /// Needs a car record; the comparers reach it only after empty slots are handled.
    /// </summary>
    static int GetCarPI(CarSelectItem.ItemData itemData)
    {
        return itemData.carRecord.pi;
    }

    /// <summary>
    /// Uses the logo sprite path from CarDB as the manufacturer key. When any link is missing it
    /// returns an empty string, never null, which compares lowest before the direction is applied.
    /// </summary>
    static string GetCarManufacturer(CarSelectItem.ItemData itemData)
    {
        string manufacturer = string.Empty;
        if (itemData != null && itemData.carRecord != null && itemData.carRecord.recipe != null)
        {
            int hash = itemData.carRecord.recipe.hash;
            var metaData = CarDB.GetCarMetaData(hash);
            if (metaData != null )
            {
                manufacturer = metaData.logoSpritePath;
            }
        }
        return manufacturer;
    }

    static int IsFavourite(string carId)
    {
        return Profile.Instance.IsFavouriteCar(carId) ? -1 : 0;
    }

    static int IsSlotInUse(CarSelectItem.ItemData itemData)
    {
        return itemData.carRecord != null ? -1 : 0;
    }

    /// <summary>
    /// Inverted from the other helpers: unlocked gives -1 and locked 0, so unlocked empty slots
    /// come before the locked purchase slot.
    /// </summary>
    static int IsSlotLocked(CarSelectItem.ItemData itemData)
    {
        return itemData.isLocked ? 0 : -1;
    }

    /// <summary>
    /// Tiers in order: slots with a car before empty ones; among empty ones, unlocked before
    /// locked, else equal; among cars, the car active on open, then favourites, then manufacturer
    /// key, then car id. With direction -1, keys "a" and "b" compare to -1, which becomes +1, so
    /// "b" comes first.
    /// </summary>
    static int DoManufacturerSort(CarSelectItem.ItemData x, CarSelectItem.ItemData y)
    {
        int result = IsSlotInUse(x) - IsSlotInUse(y);

        if (result != 0)
        {
            // If (x is used) and (y unused) then x first.
            // if (x unused) and (y is used) then y first.
            return result;
        }
        else
        {
            // A zero result means both slots hold a car or both are empty; this branch handles the
            // empty pair, so the code below can read both car records.
            if (IsSlotInUse(x) == 0 && IsSlotInUse(y) == 0)
            {
                // If (x is unlocked) and (y is locked) then x first.
                // If (x is locked) and (y is unlocked) then y first.
                result = IsSlotLocked(x) - IsSlotLocked(y);
                if (result != 0)
                {
                    return result;
                }
                return 0;
            }

            result = IsOriginallySelectedCar(x.carRecord.carId) - IsOriginallySelectedCar(y.carRecord.carId);
            if (result != 0)
            {
                // If x as original equipped car, then x first.
                // If y as original equipped car, then y first.
                return result;
            }

            result = IsFavourite(x.carRecord.carId) - IsFavourite(y.carRecord.carId);
            if (result != 0)
            {
                // If x is favourite, then x first.
                // If y is favourite, then y first.
                return result;
            }

            result = GetCarManufacturer(x).CompareTo(GetCarManufacturer(y));
            if (result != 0)
            {
                return _sortDirection * result;
            }
            else
            {
                return _sortDirection * x.carRecord.carId.CompareTo(y.carRecord.carId);
            }
        }
    }


    /// <summary>
    /// Same tiers as DoManufacturerSort, but after favourites it compares the pi value, then the
    /// manufacturer key, then the car id, each scaled by _sortDirection. For pi 500 against 620,
    /// the difference -120 times -1 is 120, so the 620 car comes first.
    /// </summary>
    static int DoPerformanceSort(CarSelectItem.ItemData x, CarSelectItem.ItemData y)
    {
        int result = IsSlotInUse(x) - IsSlotInUse(y);

        if (result != 0)
        {
            // If (x is used) and (y unused) then x first.
            // if (x unused) and (y is used) then y first.
            return result;
        }
        else
        {
            if (IsSlotInUse(x) == 0 && IsSlotInUse(y) == 0)
            {
                // If (x is unlocked) and (y is locked) then x first.
                // If (x is locked) and (y is unlocked) then y first.
                result = IsSlotLocked(x) - IsSlotLocked(y);
                if (result != 0)
                {
                    return result;
                }
                return 0;
            }

            result = IsOriginallySelectedCar(x.carRecord.carId) - IsOriginallySelectedCar(y.carRecord.carId);
            if (result != 0)
            {
                // If x as original equipped car, then x first.
                // If y as original equipped car, then y first.
                return result;
            }

            result = IsFavourite(x.carRecord.carId) - IsFavourite(y.carRecord.carId);
            if (result != 0)
            {
                // If x is favourite, then x first.
                // If y is favourite, then y first.
                return result;
            }

            result = GetCarPI(x) - GetCarPI(y);
            if (result != 0)
            {
                return _sortDirection * result;
            }
            //else sort by manufacturer

            string carManufacturerX = GetCarManufacturer(x);
            string carManufacturerY = GetCarManufacturer(y);

            if (carManufacturerX != null && carManufacturerY != null )
            {
                result = carManufacturerX.CompareTo(carManufacturerY);
                if (result != 0)
                {
                    return _sortDirection * result;
                }
            }

            return _sortDirection * x.carRecord.carId.CompareTo(y.carRecord.carId);
        }
    }


    void SortByPerformance()
    {
        // Rows are rebuilt only when the scroll view reports it is initialized; the arrows and
        // labels are refreshed either way.
        _carData.Sort((x, y) => DoPerformanceSort(x, y));
        if (_dynamicScrollView.isInitialized)
        {
            _dynamicScrollView.RecreateScrollView(false);
        }
        SetupInfo();
    }

    void SortByManufacturer()
    {
        _carData.Sort((x, y) => DoManufacturerSort(x, y));
        if (_dynamicScrollView.isInitialized)
        {
            _dynamicScrollView.RecreateScrollView(false);
        }
        SetupInfo();
    }

    /// <summary>
    /// Reapplies whichever sort is current, used after the data or favourites change.
    /// </summary>
    void DoSort()
    {
        switch (_sortType)
        {
            case SortType.Manufacturer:
                SortByManufacturer();
                break;
            case SortType.Performance:
                SortByPerformance();
                break;
        }
    }

    void Update()
    {
        // Polls every frame; a pending selection commits only once its due time has passed.
        CheckForPendingCarAssignment();
    }

    /// <summary>
    /// ignoreDelay, used by OnBackClicked, commits at once. The SpawnCar blocker is added before
    /// the active car changes and removed in HandleBroadcastEvent; clearing the pending entry stops
    /// the next Update from committing it again.
    /// </summary>
    void CheckForPendingCarAssignment(bool ignoreDelay = false)
    {
        if (Profile.Instance != null && _pendingCarAssignment != null)
        {
            if (ignoreDelay || _pendingCarAssignment.selectTimestamp <= Time.realtimeSinceStartup)
            {
                BusyBlockerManager.Instance.AddBlocker(FastBlockerFlag.SpawnCar);
                Profile.Instance.SetActiveCarId(_pendingCarAssignment.carId);
                _pendingCarAssignment = null;
            }
        }
    }

    private void UpdateCarCount()
    {
        // Counts a null owned-car list as 0 and writes the count against the maximum into
        // CarCountLabel under this window; SetupInfo also writes a label of that name under Tab
        // with a different text key.
        int count = OwnedCarsManager.Instance.OwnedCars != null ? OwnedCarsManager.Instance.OwnedCars.Count : 0;
        int max = OwnedCarsManager.Instance.MaxOwnedCars;
        string carCount = Localizer.Format("ID_UI_CAR_SELECT_COUNT", count, max);
        UIUtils.SetLabelContents(this.gameObject, "CarCountLabel", carCount);
    }
}
