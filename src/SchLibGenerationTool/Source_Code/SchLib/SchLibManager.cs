/*
 * Reads the pins of the current part of the library's component into a PinsInfo and infers a
 * layout style from their sides and positions. It also places the pins of a PinsInfo into the
 * current, an empty or a new part. Placement gets the server, library, painter and component,
 * creating the component if needed, then selects the part. It builds the rectangle and pins
 * between transferring primitives back from and to the editor. Each created object is queued in
 * undoList by RegistrationUndo, then ApplyUndo sends a registration message for each one and
 * empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SCH;
using SchLibGenerationTool.Model;
using SchLibGenerationTool.SchLib;
using SchLibGenerationTool.Source_Code.Model;

namespace SchLibGenerationTool.Source_Code.SchLib
{
	public class SchLibManager
	{
		private const ushort PrimitiveRegistrationMessage = 1;

		/// <summary>
		/// Returns null when there is no server, no open library or no component, and reads only
		/// pins owned by the current part.
		/// </summary>
		public PinsInfo GetPinsOfExistsComponent()
		{
			var schServer = GlobalVars.SchServer;
			if (schServer == null)
			{
				return null;
			}

			var schlib = schServer.GetCurrentSchDocument() as ISch_Lib;
			if (schlib == null)
			{
				return null;
			}

			var schFactory = new SchFactory(schServer, schlib.GetState_UnitSystem());
			var component = schFactory.GetComponent(schlib);
			if (component == null)
			{
				return null;
			}

			var pins = new List<ISch_Pin>();
			// Maps each right-side designator to its Y location, which DefinePinLayoutStyles uses
			// to tell layouts apart.
			var rights = new SortedList<string, int>();
			component.ItemAction<ISch_Pin>(TObjectId.ePin, schPin =>
				{
					if (schPin.GetState_OwnerPartId() == component.GetState_CurrentPartID())
					{
						pins.Add(schPin);
					}

					return false;
				});
			// Groups pins by side value, then orders within a side: Left by descending Y, Bottom
			// by ascending X, Right by ascending Y, Top by descending X.
			pins.Sort((a, b) =>
			{
				var aV = a.GetState_Orientation().ConvertSide();
				var aB = aV.CompareTo(b.GetState_Orientation().ConvertSide());
				if (aB == 0)
				{
					switch (aV)
					{
						case Sides.Left:
							return b.GetState_Location().GetY()
								.CompareTo(a.GetState_Location().GetY());
						case Sides.Bottom:
							return a.GetState_Location().GetX()
								.CompareTo(b.GetState_Location().GetX());
						case Sides.Right:
							return a.GetState_Location().GetY()
								.CompareTo(b.GetState_Location().GetY());
						case Sides.Top:
							return b.GetState_Location().GetX()
								.CompareTo(a.GetState_Location().GetX());
					}
				}

				return aB;
			});
			var pinsList = new List<Source_Code.Model.Pin>();
			for (var i = 0; i < pins.Count; i++)
			{
				var p = pins[i];
				var side = p.GetState_Orientation().ConvertSide();

				var o = new Source_Code.Model.Pin
				{
					Side = side,
					Designator = p.GetState_Designator(),
					DisplayName = p.GetState_Name(),
					Description = p.GetState_Description(),
					ElectricalType = p.GetState_Electrical(),
					Position = i + 1
				};
				pinsList.Add(o);

				// Only the first pin with a given designator is recorded, since SortedList.Add
				// throws on a duplicate key.
				if (side != Sides.Right || rights.ContainsKey(o.Designator))
				{
					continue;
				}

				var loc = p.GetState_Location();
				rights.Add(o.Designator, loc.GetY());
			}

			var result = new PinsInfo
			{
				Pins = pinsList
			};

			if (pins.Count > 0)
			{
				result.PinLayoutStyle = DefinePinLayoutStyles(pinsList, rights);
				if (result.PinLayoutStyle == PinLayoutStyles.Connector || result.PinLayoutStyle == PinLayoutStyles.ConnectorZigZag)
				{
					//connectors place their right pins from the top: number them that way
					var rightPins = pinsList.Where(m => m.Side == Sides.Right).ToList();
					// For example, right pins at positions 5, 6, 7 become 7, 6, 5.
					var positions = rightPins.Select(m => m.Position).Reverse().ToList();
					for (var i = 0; i < rightPins.Count; i++)
					{
						rightPins[i].Position = positions[i];
					}
				}
			}

			return result;
		}

		public void PlaceInCurrentOrNewPart(PinsInfo pinsInfo)
		{
			if (pinsInfo == null)
			{
				throw new ArgumentNullException("pinsInfo");
			}

			PlacePart(pinsInfo, true);
		}

		public void PlaceInEmptyPart(PinsInfo pinsInfo)
		{
			if (pinsInfo == null)
			{
				throw new ArgumentNullException("pinsInfo");
			}

			PlacePart(pinsInfo, false);
		}

		/// <summary>
		/// With placeInCurrent, the current part is kept when none of its pins belong to this
		/// component, otherwise a part is added. Otherwise the current part is kept if the
		/// component has no parts and the library has no pins. Failing that, the first part from 1
		/// up with no pins of this component becomes current, and a new part is added only when
		/// every part is occupied.
		/// </summary>
		private static void SetOrAddPart(ISch_Component component, ISch_Lib documentSchLib, bool placeInCurrent)
		{
			var schlib = documentSchLib;
			var filter = new TObjectSet { TObjectId.ePin };
			var pins = schlib.GetList<ISch_Pin>(filter, null);
			if (placeInCurrent)
			{
				//get pins of current
				//check pins at current and pins empty
				var part = documentSchLib.GetState_CurrentSchComponentPartId();
				if (!pins.Any(m => m.GetState_OwnerPartId() == part && m.OwnerSchComponent() == component))
				{
					return;
				}
			}
			else
			{
				if (component.GetState_PartCountNoPart0() == 0 && !pins.Any())
				{
					//pins empty
					return;
				}

				for (int i = 0; i < component.GetState_PartCountNoPart0(); i++)
				{
					//search empty part
					var part = i + 1;
					if (pins.Any(m => m.GetState_OwnerPartId() == part && m.OwnerSchComponent() == component))
					{
						continue;
					}

					documentSchLib.SetState_CurrentSchComponentPartId(part);
					return;
				}
			}

			//add new part
			component.AddPart();
		}

		/// <summary>
		/// Objects awaiting a registration message; emptied by each ApplyUndo.
		/// </summary>
		private readonly List<ISch_BasicContainer> undoList = new List<ISch_BasicContainer>();

		/// <summary>
		/// All-left pins give SingleInLine, and left plus right plus any top or bottom pin give
		/// QuadSide. Left and right alone are split by Y: if the right pin with the highest
		/// designator sits above the lowest, e.g. "5" at Y 0 and "8" at Y 30, the layout is
		/// DualInLine. A lack of left or of right pins gives Manual.
		/// </summary>
		private static PinLayoutStyles DefinePinLayoutStyles(List<Source_Code.Model.Pin> list, SortedList<string, int> rights)
		{
			PinLayoutStyles result;
			if (list.Any(m => m.Side != Sides.Left))
			{
				if (list.Any(m => m.Side == Sides.Left))
				{
					if (list.Any(m => m.Side == Sides.Right))
					{
						if (list.Any(m => m.Side == Sides.Top || m.Side == Sides.Bottom))
						{
							result = PinLayoutStyles.QuadSide;
						}
						else
						{
							var rightOrder = rights.OrderBy(m => m.Key, Comparer<string>.Create(PinComparer.CompareFirstAsNumber)).Select(m => m.Value).ToList();

							if (rightOrder.Last() > rightOrder.First())
							{
								result = PinLayoutStyles.DualInLine;
							}
							else
							{
								//a connector's right side goes on from the bottom left pin, a zig-zag's starts at 2
								if (PinComparer.Compare(list.Last(m => m.Side == Sides.Left),
									    list.Last(m => m.Side == Sides.Right), "Designator") < 0)
								{
									result = PinLayoutStyles.Connector;
								}
								else
								{
									result = PinLayoutStyles.ConnectorZigZag;
								}
							}
						}
					}
					else
					{
						result = PinLayoutStyles.Manual;
					}
				}
				else
				{
					result = PinLayoutStyles.Manual;
				}
			}
			else
			{
				result = PinLayoutStyles.SingleInLine;
			}

			return result;
		}

		/// <summary>
		/// Returns silently when the server, the open library or a document painter is missing.
		/// </summary>
		private void PlacePart(PinsInfo pinsInfo, bool placeInCurrent)
		{
			var schServer = GlobalVars.SchServer;
			if (schServer == null)
			{
				return;
			}

			var schlib = schServer.GetCurrentSchDocument() as ISch_Lib;
			if (schlib == null)
			{
				return;
			}

			var dp = schServer.CreateDocumentPainter();
			if (dp == null)
			{
				return;
			}

			var schFactory = new SchFactory(schServer, schlib.GetState_UnitSystem());
			var component = schFactory.GetComponent(schlib);
			if (component == null)
			{
				// A new component is added to the library and made current so later part selection
				// works on it.
				component = schFactory.CreateComponent();
				schlib.AddSchComponent(component);
				schlib.SetState_Current_SchComponent(component);
			}

			SetOrAddPart(component, schlib, placeInCurrent);
			schlib.GetState_CurrentSchComponentPartId();

			schlib.TransferComponentsPrimitivesBackFromEditor();

			var calcEngine = new CalcEngine(pinsInfo, dp, schFactory);

			var rect = schFactory.AddOrUpdateRect(component, calcEngine);
			RegistrationUndo(rect);

			Place(pinsInfo, component, schFactory, calcEngine);

			schlib.TransferComponentsPrimitivesToEditor();
			var robotManager = schServer.GetState_RobotManager();

			// The component is registered, then each queued object, then the library is redrawn
			// and the component registered again.
			robotManager.SendMessage(schlib, null, PrimitiveRegistrationMessage, component);
			ApplyUndo(robotManager, schlib);
			schlib.GraphicallyInvalidate();
			robotManager.SendMessage(schlib, null, PrimitiveRegistrationMessage, component);
			ZoomToDocLib();
		}

		private void ZoomToDocLib()
		{
			var param = string.Empty;

			DXP.Utils.SetParamterValue(ref param, "Action", "Redraw");

			var cv = DXP.GlobalVars.Client.GetCurrentView();

			DXP.Utils.RunCommand("SCH:Zoom", param, cv);
		}

		private void AddPins(PinsInfo pinsInfo, SchFactory factory, CalcEngine calcEngine, ISch_Component component)
		{
			foreach (var p in pinsInfo.Pins)
			{
				ISch_Pin np = factory.CreatePin(p, calcEngine);
				// Pins take the part and display mode selected by SetOrAddPart.
				np.SetState_OwnerPartId(component.GetState_CurrentPartID());
				np.SetState_OwnerPartDisplayMode(component.GetState_DisplayMode());
				component.AddSchObject(np);

				RegistrationUndo(np);
			}
		}

		private void Place(PinsInfo pinsInfo, ISch_Component component, SchFactory factory, CalcEngine calcEngine)
		{
			// With null Pins only the rectangle is placed.
			if (pinsInfo.Pins != null)
			{
				AddPins(pinsInfo, factory, calcEngine, component);
			}
		}

		private void ApplyUndo(ISch_RobotManager robotManager, ISch_Lib currentLib)
		{
			foreach (var g in undoList)
			{
				robotManager.SendMessage(currentLib, null, PrimitiveRegistrationMessage, g);
			}

			undoList.Clear();
		}

		private void RegistrationUndo(ISch_BasicContainer obj)
		{
			// Skips duplicates so an object registered twice gets one message.
			if (undoList.Contains(obj))
			{
				return;
			}

			undoList.Add(obj);
		}
	}
}
