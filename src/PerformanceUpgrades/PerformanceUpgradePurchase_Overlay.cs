/*
 * Shows a purchase overlay for one car-part performance upgrade and keeps its visible state in
 * step with upgrade transactions. Reinitialize places the window horizontally, works out a main
 * state (part upgrade, stage upgrade or complete) from the part's progress and stage, and passes
 * it to SetCurrentOverlayState. SetCurrentOverlayState leaves exactly one main-state object and
 * one substate object visible and moves the click handlers onto that state's buttons. Button
 * presses start purchases through PerformanceUpgradeManager. Results come back through its
 * OnUpgradeTransactionComplete event, which is subscribed in SetupWindow and unsubscribed in
 * TeardownWindow, and either refresh the overlay or open currency and error popups.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PerformanceUpgrades {

	public class PerformanceUpgradePurchase_Overlay : Window {

		/// <summary>
		/// Per-window input read by Reinitialize: windowXPosition sets the horizontal placement and
		/// upgradePartData drives the state choice and every purchase call; upgradePartData is
		/// replaced when a matching transaction completes.
		/// </summary>
		public InitInfoData initInfoData;

		private GameObject container;
		/// <summary>
		/// Widget container found under "Container"; ConstrainToScreen reads its bounds and moves
		/// its local position.
		/// </summary>
		private EBGWidgetContainer mainWidgetContainer;

		private GameObject statesContainer;

		/// <summary>
		/// Buttons found inside the current state objects; each is set to null, and its handler
		/// removed, on every state change before new ones are looked up.
		/// </summary>
		private GameObject activeButtonInstance;
		private GameObject activeInfoButtonInstance;
		private GameObject buttonHardPurchase;
		private GameObject buttonSoftPurchase;

		/// <summary>
		/// The state objects currently left active by SetCurrentOverlayState.
		/// </summary>
		private GameObject overlayMainStateGameObject;
		private GameObject overlaySubStateGameObject;

		private GameObject timeContainer;
		private AlignUIElements timeContainerAlignment;

		/// <summary>
		/// Member names must match child object names under "States", because lookups use
		/// mainState.ToString(); renaming a member without renaming its object makes that state
		/// impossible to find.
		/// </summary>
		private enum InfoOverlayMainState {
			PART_UPGRADE,
			STAGE_UPGRADE,
			COMPLETE
		}

		/// <summary>
		/// Member names must match child object names inside each main-state object, found through
		/// subState.ToString().
		/// </summary>
		private enum InfoOverlaySubState {
			NOT_STARTED,
            IN_PROGRESS,
			INFO
		}
		// Made public for editor changes
		public Color SufficientCurrencyColor = Color.black;
		public Color InsufficientCurrencyColor = Color.red;


		private InfoOverlayMainState overlayMainState;
		private InfoOverlaySubState overlaySubState;

		/// <summary>
		/// The substate saved when the info toggle enters INFO, so that a second press can restore
		/// it.
		/// </summary>
		private InfoOverlaySubState storedOverlaySubState;

		/// <summary>
		/// Reset to zero on every state change in SetCurrentOverlayState.
		/// </summary>
		private int lastUpgradeUpdateTime;

		private int bestCategoryIconHeight;

		/// <summary>
		/// Can be called again on a live window, as OnUpgradeTransactionComplete does after a
		/// purchase, to redraw the overlay from new data. The substate is always reset to
		/// NOT_STARTED, so any INFO view that is open is left.
		/// </summary>
		public void Reinitialize(InitInfoData newInitInfoData) {

			initInfoData = newInitInfoData;

			float xPos = initInfoData.windowXPosition;

			// Only x is overwritten, so the container keeps its existing y and z.
			Vector3 mainContainerPos = container.transform.position;
			mainContainerPos.x = xPos;
			container.transform.position = mainContainerPos;

			int currentProgress = initInfoData.upgradePartData.CurrentProgress;
			int maxProgress = initInfoData.upgradePartData.MaxProgress;

			InfoOverlayMainState newMainState =
				InfoOverlayMainState.COMPLETE;
			InfoOverlaySubState newSubState =
				InfoOverlaySubState.NOT_STARTED;

			// Example: progress 3 of 3 at stage 2 of 2 gives COMPLETE; progress 3 of 3 at stage 1
			// of 2 gives STAGE_UPGRADE; progress 1 of 3 gives PART_UPGRADE at any stage.
			if(currentProgress == maxProgress &&
				initInfoData.upgradePartData.CurrentStage >= initInfoData.upgradePartData.MaxStage ) {
				newMainState = InfoOverlayMainState.COMPLETE;
				newSubState = InfoOverlaySubState.NOT_STARTED;
			} else {
				newSubState = InfoOverlaySubState.NOT_STARTED;
				newMainState = (currentProgress == maxProgress ?
					InfoOverlayMainState.STAGE_UPGRADE :
					InfoOverlayMainState.PART_UPGRADE);
			}

				// Switches the visible objects and rebinds the buttons before the layout is
				// refreshed and measured.
				SetCurrentOverlayState(newMainState, newSubState);

			// Refreshes the container so that ConstrainToScreen, which reads
			// mainWidgetContainer.bounds, measures the state that was just activated.
			mainWidgetContainer.ForceFullUpdate();
			ConstrainToScreen();
		}

		/// <summary>
		/// A countdown of outstanding calls, set to 1 and ticked once right away, so
		/// OnEndPointCallsReady runs at once. To add an external call, raise the starting count and
		/// call decreaseAndCheck from that call's callback.
		/// </summary>
		protected override void InitializeEndPointCalls() {
			int pendingEndPointCalls = 1; //-- one per external call
			EB.Action decreaseAndCheck = EB.SafeAction.Wrap(this, ()=> {
				pendingEndPointCalls--;
				if(pendingEndPointCalls < 1) {
					OnEndPointCallsReady();
				}
			}
			);

			decreaseAndCheck();
		}

		/// <summary>
		/// Activates every main state and each of its substates that exists, so the whole hierarchy
		/// starts switched on; SetCurrentOverlayState later switches off everything but the chosen
		/// pair.
		/// </summary>
		public override void OnAddedToStack() {
			base.OnAddedToStack();
			container = EB.Util.GetObjectExactMatch(gameObject, "Container");
			statesContainer = EB.Util.GetObjectExactMatch(container, "States");
			// Turn on all the main states and their sub states

			InfoOverlayMainState[] mainStates = EB.Util.GetEnumValues<InfoOverlayMainState>();
			InfoOverlaySubState[] subStates = EB.Util.GetEnumValues<InfoOverlaySubState>();

			foreach(InfoOverlayMainState mainState in mainStates) {
				// Get the state gameObject (some variants may not exist)
				GameObject stateGameObject = EB.Util.GetObjectExactMatch(statesContainer, mainState.ToString());
				if(stateGameObject != null) {
					stateGameObject.SetActive(true);
				}

				// Substates are looked up under a "Substates" child here, while
				// SetCurrentOverlayState searches the main-state object directly.
				GameObject substatesContainer = EB.Util.GetObjectExactMatch(stateGameObject, "Substates");
				foreach(InfoOverlaySubState subState in subStates) {
					GameObject subStateGameObject = EB.Util.GetObjectExactMatch(substatesContainer, subState.ToString());
					if(subStateGameObject != null) {
						subStateGameObject.SetActive(true);
					}
				}
			}
		}

		/// <summary>
		/// Caches the container, the widget container and the states root before Reinitialize,
		/// which needs all three. When init data is missing, only an error is logged and no state
		/// is applied.
		/// </summary>
		protected override void SetupWindow()
		{
			base.SetupWindow();

			container = EB.Util.GetObjectExactMatch(gameObject, "Container");

			mainWidgetContainer = EB.Util.FindComponent<EBGWidgetContainer>(container);

			statesContainer = EB.Util.GetObjectExactMatch(container, "States");

			UISprite categoryArrows = EB.Util.GetObjectExactMatch(container, "BestCategoryIcon").GetComponent<UISprite>();
			int categoryIconHeight = categoryArrows.height;


			// Stir in the initialization data
			if(windowInfo.initData == null) {
				EB.Debug.LogError("PerformanceUpgradePurchase_Overlay is missing initialization data.");
			} else {
				InitInfoData newInitInfoData =
					(InitInfoData)windowInfo.initData.data;
				Reinitialize(newInitInfoData);
			}


			GameObject closeOverlayIcon = EB.Util.GetObjectExactMatch(gameObject, "OverlayCloseButton");
			// Hooks the click to the object carrying the BoxCollider found under the close icon,
			// which may be a child of the icon and not the icon itself.
			GameObject closeOverlayButton = EB.Util.FindComponent<BoxCollider>(closeOverlayIcon).gameObject;

			UIEventListener.Get(closeOverlayButton).onClick = delegate (GameObject gameObj) {
				CloseWindow();
			};

			// The overlay hears every upgrade transaction from the manager; TeardownWindow removes
			// this subscription.
			PerformanceUpgradeManager.Instance.OnUpgradeTransactionComplete += OnUpgradeTransactionComplete;

		}



		/// <summary>
		/// Broadcasts the closing message to other windows before the base teardown runs, then
		/// unsubscribes from the manager event.
		/// </summary>
		protected override void TeardownWindow()
        {
			WindowManager.Instance.BroadcastToWindows("PerformanceUpgradePurchaseClosing");
			base.TeardownWindow();
			PerformanceUpgradeManager.Instance.OnUpgradeTransactionComplete -= OnUpgradeTransactionComplete;
		}

		// Need this to catch all updates
		private void OnUpgradeTransactionComplete(CarUpgradeTransaction transaction) {
			// A successful transaction updates the overlay only if it is for this car and the
			// resulting state holds data for this category; otherwise nothing changes.
			if(transaction.TransactionComplete) {
				EB.Debug.Log("OnUpgradeTransactionComplete > succeed");
				// We get all updates, so check to see if it's for us
				if(transaction.ResultingCarUpgradeState.CarId == initInfoData.upgradePartData.CarId) {
					// Takes the category's fresh data from the resulting car state; when this is
					// null the overlay keeps its old data and state.
					UpgradePartData newInitUpgradePartData =
						transaction.ResultingCarUpgradeState.GetUpgradeData(initInfoData.upgradePartData.Category);
					if(newInitUpgradePartData != null) {
						EB.Debug.Log("Found data and updating the overlay ...");
						initInfoData.upgradePartData = newInitUpgradePartData;
						Reinitialize(initInfoData);
					}
				}
			} else {
				EB.Debug.Log("OnUpgradeTransactionComplete > fail: " + transaction.FailReason);
				// The failure branch does not check the car id, so any failed transaction the
				// manager reports is handled here.
				switch(transaction.FailReason) {
					case CarUpgradeTransaction.TransactionFailureReason.INSUFFICIENT_UPGRADE_POINTS:
						// Data is either / or
						bool isMissingSC = initInfoData.upgradePartData.SoftCurrencyCost > Profile.Instance.SoftCurrency;
						// Both flags compare the shown costs with the profile's balances at this
						// moment. Example: a soft cost of 500 with 300 held sets isMissingSC to
						// true; an upgrade-point cost of 2 with 5 held leaves isMissingUP false.
						bool isMissingUP = initInfoData.upgradePartData.UpgradePointCost > Profile.Instance.UpgradePoints;
						// Handle insufficient SC / UP
						HandleInsufficientNonHardCurrency(transaction.HCReplacement, isMissingSC, isMissingUP);
					break;
				case CarUpgradeTransaction.TransactionFailureReason.INSUFFICIENT_HARD_CURRENCY:
						// Handle insufficient HC
						HandleInsufficientHardCurrency();
						break;
					case CarUpgradeTransaction.TransactionFailureReason.UPGRADE_NOT_FOUND:
						// Handle no upgrade found
						ShowInfoPopup("ID_UI_TRANSACTION_FAILED_UNKOWN", "ID_UI_PERF_UPGRADE_NOT_FOUND");
						// The overlay closes at once here; the info popup's close callback also
						// calls CloseWindow.
						CloseWindow();
						break;
					case CarUpgradeTransaction.TransactionFailureReason.UNKNOWN:
						// Handle unknown (server?) error
						WindowManager.Instance.ShowError("[Unknown server error]");
						CloseWindow();
						break;
					default:
						EB.Debug.LogError("Unhandled TransactionFailureReason:" + transaction.FailReason);
						CloseWindow();
						break;
				}
			}
		}
		/// <summary>
		/// Clears the previous state's button bindings first, so a handler is never left attached
		/// to a button that is no longer current. Then it deactivates every state object except the
		/// target ones, activates those, and binds the new state's buttons.
		/// </summary>
		private void SetCurrentOverlayState(InfoOverlayMainState newMainState,
			InfoOverlaySubState newSubState) {

			overlayMainState = newMainState;
			overlaySubState = newSubState;

			lastUpgradeUpdateTime = 0;

			// Each of the four button slots is unbound the same way: find the input handler,
			// remove the matching method, then clear the slot.
			if(activeButtonInstance != null) {
				SharedComponentButtonInputHandler activeButtonSharedComponent =
					EB.Util.FindComponent<SharedComponentButtonInputHandler>(activeButtonInstance);
				if(activeButtonSharedComponent != null) {
					activeButtonSharedComponent.onClick -= HandleButtonInput;
				}
				activeButtonInstance = null;
			}
			if(buttonHardPurchase != null) {
				SharedComponentButtonInputHandler activeBHPSharedComponent =
					EB.Util.FindComponent<SharedComponentButtonInputHandler>(buttonHardPurchase);
				if(activeBHPSharedComponent != null) {
					activeBHPSharedComponent.onClick -= HandleHardButtonInput;
				}
				buttonHardPurchase = null;
			}
			if(buttonSoftPurchase != null) {
				SharedComponentButtonInputHandler activeBSPSharedComponent =
					EB.Util.FindComponent<SharedComponentButtonInputHandler>(buttonSoftPurchase);
				if(activeBSPSharedComponent != null) {
					activeBSPSharedComponent.onClick -= HandleSoftButtonInput;
				}
				buttonSoftPurchase = null;
			}
			if(activeInfoButtonInstance != null) {
				SharedComponentButtonInputHandler activeIButtonSharedComponent =
					EB.Util.FindComponent<SharedComponentButtonInputHandler>(activeInfoButtonInstance);
				if(activeIButtonSharedComponent != null) {
					activeIButtonSharedComponent.onClick -= HandleInfoButtonInput;
				}
				activeInfoButtonInstance = null;
			}

			// Turn ALL GameObjects off
			InfoOverlayMainState []mainStates = EB.Util.GetEnumValues<InfoOverlayMainState>();
			// Only main states that have an object under "States" are looked at; the target is
			// kept aside and every other main state is switched off.
			GameObject newMainStateGameObject = null;

			foreach(InfoOverlayMainState mainState in mainStates) {
				// Get the state gameObject (some variants may not exist)
				GameObject stateGameObject = EB.Util.GetObjectExactMatch(statesContainer, mainState.ToString());
				if(stateGameObject != null) {
					// Is it the one we're transitioning to, keep it, otherwise get rid of it
					if(mainState == newMainState) {
						// The target is held back here and activated after both loops, not
						// switched off and back on.
						newMainStateGameObject = stateGameObject;
					} else {
						stateGameObject.SetActive(false);
					}
				}
			}

			// Turn ALL GameObjects off
			InfoOverlaySubState []subStates = EB.Util.GetEnumValues<InfoOverlaySubState>();
			GameObject newSubStateGameObject = null;

			foreach(InfoOverlaySubState subState in subStates) {
				// Get the state gameObject (some variants may not exist)
				GameObject subStateGameObject =
					EB.Util.GetObjectExactMatch(newMainStateGameObject, subState.ToString());
				if(subStateGameObject != null) {
					// Is it the one we're transitioning to, keep it, otherwise get rid of it
					if(subState == newSubState) {
						newSubStateGameObject = subStateGameObject;
					} else {
						subStateGameObject.SetActive(false);
					}
				}
			}

			// A missing object for either state is reported through the error log with the state
			// names.
			if(newMainStateGameObject == null) {
				EB.Debug.LogError("Missing gameObject for main state: '{0}'", newMainState);
			}
			if(newSubStateGameObject == null) {
				EB.Debug.LogError("Missing gameObject for sub state: '{0}' on '{1}'", newSubState, newMainState);
			}

			// Turn ON the gameObjects for the state we're transitioning to
			newSubStateGameObject.SetActive(true);
			newMainStateGameObject.SetActive(true);

			// Records which objects are now showing.
			overlayMainStateGameObject = newMainStateGameObject;
			overlaySubStateGameObject = newSubStateGameObject;


			// Find the children gameObjects
			activeButtonInstance = EB.Util.GetObjectExactMatch(newSubStateGameObject, "ButtonInstance");
			// "ButtonInstance", "ButtonHardPurchase" and "ButtonSoftPurchase" are looked up inside
			// the substate object, so each substate can offer its own set of buttons; any that is
			// absent is simply left null.
			if(activeButtonInstance != null) {
				SharedComponentButtonInputHandler newActiveButtonSharedComponent =
					EB.Util.FindComponent<SharedComponentButtonInputHandler>(activeButtonInstance);
				if(newActiveButtonSharedComponent != null) {
					newActiveButtonSharedComponent.onClick += HandleButtonInput;
				}
			}

			buttonHardPurchase = EB.Util.GetObjectExactMatch(newSubStateGameObject, "ButtonHardPurchase");
			if(buttonHardPurchase != null) {
				SharedComponentButtonInputHandler newHCActiveButtonSharedComponent =
					EB.Util.FindComponent<SharedComponentButtonInputHandler>(buttonHardPurchase);
				if(newHCActiveButtonSharedComponent != null) {
					newHCActiveButtonSharedComponent.onClick += HandleHardButtonInput;
				}
			}

			buttonSoftPurchase = EB.Util.GetObjectExactMatch(newSubStateGameObject, "ButtonSoftPurchase");
			if(buttonSoftPurchase != null) {
				SharedComponentButtonInputHandler newSCActiveButtonSharedComponent =
					EB.Util.FindComponent<SharedComponentButtonInputHandler>(buttonSoftPurchase);
				if(newSCActiveButtonSharedComponent != null) {
					newSCActiveButtonSharedComponent.onClick += HandleSoftButtonInput;
				}
			}

			// Searched on the main-state object, unlike the purchase buttons, so the info toggle
			// can be reached from every substate, INFO included.
			activeInfoButtonInstance = EB.Util.GetObjectExactMatch(newMainStateGameObject,
				"InfoButtonInstance");
			if(activeInfoButtonInstance != null) {
				SharedComponentButtonInputHandler newActiveIButtonSharedComponent =
					EB.Util.FindComponent<SharedComponentButtonInputHandler>(activeInfoButtonInstance);
				if(newActiveIButtonSharedComponent != null) {
					newActiveIButtonSharedComponent.onClick += HandleInfoButtonInput;
				}
				// The info button lives on the main state object and stays shown in INFO, so that a
				// second press leads back out of it.
				activeInfoButtonInstance.SetActive(true);
			}
		}

		/// <summary>
		/// Writes the cost into the named label and colours it by what the player can afford.
		/// Nothing happens when no UILabel is found.
		/// </summary>
		private void UpdateCurrencyLabel(GameObject costContainer, string labelName,
			EB.SafeInt cost, int currencyAvailable) {

			GameObject textGameObject = EB.Util.GetObjectExactMatch(costContainer, labelName);
			UILabel label = EB.Util.FindComponent<UILabel>(textGameObject);
			if(label != null) {
				label.text = cost.Value.ToString();
				// Example: cost 500 with 300 available gives InsufficientCurrencyColor; cost 300
				// with 300 available gives SufficientCurrencyColor, since equal amounts count as
				// enough.
				label.color = ((int)cost <= currencyAvailable) ? SufficientCurrencyColor : InsufficientCurrencyColor;
			}
		}

		/// <summary>
		/// Toggles INFO on and off. Example: in IN_PROGRESS a press saves IN_PROGRESS and shows
		/// INFO; the next press restores IN_PROGRESS. The main state stays as it is.
		/// </summary>
		private void HandleInfoButtonInput(GameObject go) {
			InfoOverlaySubState newSubState;
			if(overlaySubState != InfoOverlaySubState.INFO) {
				storedOverlaySubState = overlaySubState;

				newSubState = InfoOverlaySubState.INFO;
			} else {
				newSubState = storedOverlaySubState;
			}
			SetCurrentOverlayState(overlayMainState, newSubState);
		}

		/// <summary>
		/// The main button: in NOT_STARTED it starts a soft-currency purchase with no hard top-up.
		/// </summary>
		private void HandleButtonInput(GameObject go) {
			PerformanceUpgradeManager.UPGRADE_CATEGORY category = initInfoData.upgradePartData.Category;

			switch(overlayMainState) {
				case InfoOverlayMainState.PART_UPGRADE:
				case InfoOverlayMainState.STAGE_UPGRADE:
					// In the INFO substate neither case matches, so the press does nothing.
					switch(overlaySubState) {
						case InfoOverlaySubState.NOT_STARTED:
							PurchaseUpgrade(category, false);
							break;
						case InfoOverlaySubState.IN_PROGRESS:
							HurryUpgrade();
							break;
					}
					break;
				default:
					EB.Debug.LogError("Missing HandleButtonInput implementation for mainState: " + overlayMainState);
					break;
			}
		}


		/// <summary>
		/// The soft button does the same as the main button.
		/// </summary>
		private void HandleSoftButtonInput(GameObject go) {
			HandleButtonInput(go);
		}

		/// <summary>
		/// Same routing as HandleButtonInput, except that NOT_STARTED buys with hard currency
		/// straight away.
		/// </summary>
		private void HandleHardButtonInput(GameObject go) {
	
			PerformanceUpgradeManager.UPGRADE_CATEGORY category = initInfoData.upgradePartData.Category;

			switch(overlayMainState) {
				case InfoOverlayMainState.PART_UPGRADE:
				case InfoOverlayMainState.STAGE_UPGRADE:
					switch(overlaySubState) {
						case InfoOverlaySubState.NOT_STARTED:
							PurchaseUpgradeImmediate(category);
							break;
						case InfoOverlaySubState.IN_PROGRESS:
							HurryUpgrade();
							break;
					}
					break;
				default:
					EB.Debug.LogError("Missing HandleHardButtonInput implementation for mainState: " + overlayMainState);
					break;
			}
		}

		/// <summary>
		/// Runs every frame but only acts while the substate is IN_PROGRESS.
		/// </summary>
		private void Update() {

			if(overlaySubState == InfoOverlaySubState.IN_PROGRESS) {
				UpdateTimeRemaining();
			}
		}

		private void UpdateTimeRemaining() {
		}

		/// <summary>
		/// Moves the widget container back inside the scene markers "LeftEdge" and "RightEdge". It
		/// checks the left edge first, then re-reads the bounds and checks the right edge, so a
		/// left shift can then be undone by a right shift.
		/// </summary>
		private void ConstrainToScreen() {
			GameObject leftMarker = EB.Util.GetObjectExactMatch(gameObject, "LeftEdge");
			float leftBounds = leftMarker.transform.position.x;
			GameObject rightMarker = EB.Util.GetObjectExactMatch(gameObject, "RightEdge");
			float rightBounds = rightMarker.transform.position.x;

			// Left
			if(mainWidgetContainer.bounds.min.x < leftBounds) {
				// The overhang is measured in the marker's local space. Example: if the bounds'
				// left edge sits 40 units left of the marker there, offset is -40 and the
				// container moves 40 units right.
				float offset = leftMarker.transform.InverseTransformPoint(mainWidgetContainer.bounds.min).x;
				Vector3 localPosition = mainWidgetContainer.transform.localPosition;
				localPosition.x += Mathf.Abs(offset);
				mainWidgetContainer.transform.localPosition = localPosition;
			}
			// Right
			float rightPosition = mainWidgetContainer.bounds.max.x - rightBounds;
			// A positive value means the right edge of the bounds passes the right marker; the
			// container moves left by that overhang, again measured in the marker's space.
			if(rightPosition > 0) {
				float offset = rightMarker.transform.InverseTransformPoint(mainWidgetContainer.bounds.max).x;
				Vector3 localPosition = mainWidgetContainer.transform.localPosition;
				localPosition.x -= Mathf.Abs(offset);
				mainWidgetContainer.transform.localPosition = localPosition;
			}

		}

		#region Purchase Functionality
		/// <summary>
		/// Routed through the PURCHASE_TYPE overload with HARD.
		/// </summary>
		private void PurchaseUpgradeImmediate(PerformanceUpgradeManager.UPGRADE_CATEGORY category) {
			PurchaseUpgrade(category, PerformanceUpgradeManager.PURCHASE_TYPE.HARD);
		}

		/// <summary>
		/// Maps the flag to a purchase type: true gives SOFT_WITH_HARD_TOP_UP, false gives SOFT.
		/// </summary>
		private void PurchaseUpgrade(PerformanceUpgradeManager.UPGRADE_CATEGORY category, bool authoriseHardCurrencyReplacement) {
			PurchaseUpgrade(category, authoriseHardCurrencyReplacement ?
				PerformanceUpgradeManager.PURCHASE_TYPE.SOFT_WITH_HARD_TOP_UP :
				PerformanceUpgradeManager.PURCHASE_TYPE.SOFT);
		}

		// A part or stage purchase by the current main state; failures reach OnUpgradeTransactionComplete.
		private void PurchaseUpgrade(PerformanceUpgradeManager.UPGRADE_CATEGORY category, PerformanceUpgradeManager.PURCHASE_TYPE purchaseType) {
			// The callback wrapped in BlockingUiAction only handles a non-empty error string by
			// showing it and closing; results, failures included, reach the overlay through
			// OnUpgradeTransactionComplete.
			string carId = initInfoData.upgradePartData.CarId;
			EB.Action<string, CarUpgradeTransaction> onComplete = BlockingUiAction.Wrap(this, FastBlockerFlag.ServerTransaction,
				delegate(string error, CarUpgradeTransaction transaction) {
					if(!string.IsNullOrEmpty(error)) {
						WindowManager.Instance.ShowError(error);
						CloseWindow();
					}
				});
			// In COMPLETE neither case matches, so no purchase is made.
			switch(overlayMainState) {
				case InfoOverlayMainState.PART_UPGRADE:
					PerformanceUpgradeManager.Instance.PurchasePartUpgrade(carId, category, purchaseType, false, false, onComplete);
					break;
				case InfoOverlayMainState.STAGE_UPGRADE:
					PerformanceUpgradeManager.Instance.PurchaseStageUpgrade(carId, category, purchaseType, false, false, onComplete);
					break;
			}
		}

		/// <summary>
		/// Chooses the part or stage purchase method as a delegate of the shared signature, then
		/// calls it with SOFT_WITH_HARD_TOP_UP and both flags set to true. In COMPLETE it logs an
		/// error and makes no call.
		/// </summary>
		private void GetDataForCompleteAndPurchaseUpgrade() {
			EB.Action<string, PerformanceUpgradeManager.UPGRADE_CATEGORY, PerformanceUpgradeManager.PURCHASE_TYPE,
				bool, bool, EB.Action<string, CarUpgradeTransaction>> purchaseAction = null;
			switch(overlayMainState) {
				case InfoOverlayMainState.PART_UPGRADE:
					purchaseAction = PerformanceUpgradeManager.Instance.PurchasePartUpgrade;
					break;
				case InfoOverlayMainState.STAGE_UPGRADE:
					purchaseAction = PerformanceUpgradeManager.Instance.PurchaseStageUpgrade;
					break;
				case InfoOverlayMainState.COMPLETE:
				default:
				EB.Debug.LogError("PerformanceUpgradePurchase_Overlay > PurchaseUpgrade > Unhandled state: '{0}'",
					overlayMainState);
				break;
			}

			// The call is skipped when no method was chosen. On error the message is shown and the
			// overlay closes.
			if(purchaseAction != null) {
				string carId = initInfoData.upgradePartData.CarId;
				PerformanceUpgradeManager.UPGRADE_CATEGORY upgradeCategory = initInfoData.upgradePartData.Category;
				purchaseAction(carId,
					upgradeCategory,
					PerformanceUpgradeManager.PURCHASE_TYPE.SOFT_WITH_HARD_TOP_UP,
					true,
					true,
					BlockingUiAction.Wrap(this, FastBlockerFlag.ServerTransaction,
						delegate(string err, CarUpgradeTransaction transaction) {
					if(!string.IsNullOrEmpty(err)) {
						WindowManager.Instance.ShowError(err);
						CloseWindow();
					} else {
						int hcReplaced = transaction.HCReplacement;
					}
				}));
			}
		}

		/// <summary>
		/// Shows a yes/no popup whose body carries hcCost. Button index 0 is "ID_UI_YES", the first
		/// entry in the label array; any other index does nothing.
		/// </summary>
		private void ShowCompleteAndPurchaseUpgrade(int hcCost) {
			string content = EB.Localizer.Format("ID_UI_PURCHASE_COMPLETE_UPGRADE_IN_PROGRESS_BODY",
				hcCost);
			Generic_Popup.Open(
				"ID_UI_PURCHASE_COMPLETE_UPGRADE_IN_PROGRESS_TITLE",
				content,
				true,
				new string[] {"ID_UI_YES", "ID_UI_NO"},
				(int buttonIndex) => {
					// On yes, the purchase uses SOFT_WITH_HARD_TOP_UP with flags true and false.
					// An error is shown but, unlike the other purchase paths, the overlay stays
					// open.
					if(buttonIndex == 0) {
						string carId = initInfoData.upgradePartData.CarId;
						PerformanceUpgradeManager.UPGRADE_CATEGORY upgradeCategory = initInfoData.upgradePartData.Category;

						switch(overlayMainState) {
							case InfoOverlayMainState.PART_UPGRADE:
								PerformanceUpgradeManager.Instance.PurchasePartUpgrade(carId,
									upgradeCategory,
									PerformanceUpgradeManager.PURCHASE_TYPE.SOFT_WITH_HARD_TOP_UP,
									true,
									false,
									BlockingUiAction.Wrap(this, FastBlockerFlag.ServerTransaction, delegate(string err, CarUpgradeTransaction transaction) {
										if(!string.IsNullOrEmpty(err)) {
											WindowManager.Instance.ShowError(err);
										}
									}));
								break;
							case InfoOverlayMainState.STAGE_UPGRADE:
								PerformanceUpgradeManager.Instance.PurchaseStageUpgrade(carId,
									upgradeCategory,
									PerformanceUpgradeManager.PURCHASE_TYPE.SOFT_WITH_HARD_TOP_UP,
									true,
									false,
									BlockingUiAction.Wrap(this, FastBlockerFlag.ServerTransaction, delegate(string err, CarUpgradeTransaction transaction) {
										if(!string.IsNullOrEmpty(err)) {
											WindowManager.Instance.ShowError(err);
										}
									}));
								break;
							case InfoOverlayMainState.COMPLETE:
							default:
							EB.Debug.LogError("PerformanceUpgradePurchase_Overlay > PurchaseUpgrade > Unhandled state: '{0}'",
								overlayMainState);
							break;
						}
					}
				}
				);
		}

		private void HurryUpgrade() {
		}
		#endregion

		#region Show Info Popup Functionality
		/// <summary>
		/// Opens a Generic_Popup with the given title and body keys, a close button and a single
		/// "ID_UI_COMMON_OK" button; this window's name is passed as the source.
		/// </summary>
		private void ShowInfoPopup(string title, string body) {
			
			Generic_Popup.InitInfo initInfo = new Generic_Popup.InitInfo();
			initInfo.title = title;
			initInfo.body = body;
			initInfo.closeButton = true;
			initInfo.buttonData = new List<Generic_Popup.InitInfo.ButtonData>();
			Generic_Popup.InitInfo.ButtonData initInfoButtonData = new Generic_Popup.InitInfo.ButtonData();
			initInfoButtonData.buttonLabel = "ID_UI_COMMON_OK";
			initInfo.buttonData.Add(initInfoButtonData);
			
			WindowManager.WindowInitInfo windowInitInfo = new WindowManager.WindowInitInfo();
			windowInitInfo.sourceName = this.windowInfo.name;
			windowInitInfo.data = initInfo;
			
			// When the popup window closes, its callback closes this overlay.
			WindowManager.Instance.Open(FastWindowLayer.Popup, "Generic_Popup", windowInitInfo,
			delegate(WindowManager.WindowInfo obj ) {
					CloseWindow();
			});
		}
		#endregion
	
		#region Currency Purchasing via Optin
		/// <summary>
		/// Shows the non-hard-currency popup with the hard-currency amount the transaction
		/// reported. If the player agrees, the same part or stage purchase is retried with a hard
		/// top-up. Car id and category are read before the popup opens, so the retry uses the
		/// values from the time of the failure.
		/// </summary>
		private void HandleInsufficientNonHardCurrency(int hcReplacement, bool isMissingSC, bool isMissingUP) {
			string carId = initInfoData.upgradePartData.CarId;
			PerformanceUpgradeManager.UPGRADE_CATEGORY category = initInfoData.upgradePartData.Category;
			CurrencyUIUtils.ShowInsufficientNonHardCurrencyPopup(hcReplacement, isMissingSC, isMissingUP,
				EB.SafeAction.Wrap<bool>(this, delegate(bool authoriseHCPurchase) {
				// The retry is skipped while an upgrade is IN_PROGRESS, and in COMPLETE neither
				// case matches.
				if(authoriseHCPurchase &&
					overlaySubState != InfoOverlaySubState.IN_PROGRESS) {
					switch(overlayMainState) {
						case InfoOverlayMainState.PART_UPGRADE:
							PerformanceUpgradeManager.Instance.PurchasePartUpgrade(carId,
								category,
								PerformanceUpgradeManager.PURCHASE_TYPE.SOFT_WITH_HARD_TOP_UP,
								false,
								false,
								BlockingUiAction.Wrap(this, FastBlockerFlag.ServerTransaction,
									delegate(string error, CarUpgradeTransaction transaction) {
										if(!string.IsNullOrEmpty(error)) {
											WindowManager.Instance.ShowError(error);
											CloseWindow();
										}
									}));
							break;
						case InfoOverlayMainState.STAGE_UPGRADE:
							PerformanceUpgradeManager.Instance.PurchaseStageUpgrade(carId,
								category,
								PerformanceUpgradeManager.PURCHASE_TYPE.SOFT_WITH_HARD_TOP_UP,
								false,
								false,
								BlockingUiAction.Wrap(this, FastBlockerFlag.ServerTransaction,
									delegate(string error, CarUpgradeTransaction transaction) {
										if(!string.IsNullOrEmpty(error)) {
											WindowManager.Instance.ShowError(error);
											CloseWindow();
										}
									}));
							break;
					}
				}
			}));
		}


		/// <summary>
		/// Only hands a store route to the hub's URL manager if the player chooses to open the
		/// store; the overlay stays open either way.
		/// </summary>
		private void HandleInsufficientHardCurrency() {
			CurrencyUIUtils.ShowInsufficientHardCurrencyPopup(EB.SafeAction.Wrap<bool>(this, delegate (bool openStore) {
				if(openStore) {
					EB.Sparx.Hub.Instance.URLManager.HandleUrl("/gacha/store");
				}
			}));
		}

		#endregion

		/// <summary>
		/// Data passed through windowInfo.initData.data and cast in SetupWindow; this class reads
		/// windowXPosition and upgradePartData.
		/// </summary>
		public class InitInfoData {
			public float windowXPosition;
			public PerformanceUpgradeManager.UPGRADE_CATEGORY	upgradeCategory;
			public UpgradePartData upgradePartData;
			public CarUpgradeState carUpgradeState;
			public InitInfoData() {
			}
		}


	}
}
