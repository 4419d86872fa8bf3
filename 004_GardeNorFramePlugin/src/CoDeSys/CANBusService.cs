/*
 * Recomputes a device connector's CANopen COB-IDs for a new node address and writes them back into
 * its host parameter set. AdjustDependentCanOpenParameters is the only public entry. A first pass
 * finds COB-ID parameters holding a '$NODEID+' formula, evaluates each against the address and
 * patches the parameter just before it, recording PDO COB-IDs by index and the emergency COB-ID. A
 * second pass copies these into the matching PDO-mapping and emergency parameters, and the address
 * is finally stored in NODEIDSAVED.
 */
namespace GardeNor.Frame.Plugin.CoDeSys
{
	#region USING STATEMENTS
	
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using GardeNor.Frame.Plugin.Resources;
	using _3S.CoDeSys.Core;
	using _3S.CoDeSys.Core.LanguageModel;
	using _3S.CoDeSys.Core.Objects;
	using _3S.CoDeSys.DeviceObject;
	using GardeNor.Frame.Plugin.Localisation;
	#endregion

	class CANBusService
	{
		private static bool ParameterValueContainsNodeIdFormula(IParameter param)
		{
			// Only the two generic COB-ID parameters qualify, and only when their value text
			// begins with the formula prefix.
			return (param.VisibleName == "Generic COBID" || param.VisibleName == "Generic Emergency COBID") && 
				param.Value.StartsWith("'$NODEID+");
		}
		
		private static uint ConvertIecStringToInteger(string integerString)
		{
			var converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
			object value;
			TypeClass typeClass;
			// The type class is discarded, and Convert.ToUInt32 throws if the parsed value is
			// negative or wider than 32 bits.
			converter.GetInteger(integerString, out value, out typeClass);
			return Convert.ToUInt32(value);
		}

		private static void UpdateCobIdInDataElement(IDataElement dataElement, uint cobIdFromFormula)
		{
			var converter = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
			var currentCobId = ConvertIecStringToInteger(dataElement.Value);
			// Keeps the top four bits of the stored COB-ID and takes the low 28 bits from the
			// formula, e.g. stored 0x80000181 and formula 0x182 give 0x80000182.
			var currentCobIdDescriptor = currentCobId & 0xF0000000;
			var newCobId = (cobIdFromFormula & 0x0FFFFFFF) | currentCobIdDescriptor;
			dataElement.Value = converter.GetInteger(newCobId, TypeClass.UDInt);
		}

		private static IParameter[] FindAllParameters(_3S.CoDeSys.DeviceObject.IConnector connector, params string[] parameterNames)
		{
			var result = new List<IParameter>();

			if (connector != null && connector.HostParameterSet != null)
			{
				IParameterSet deviceParams = connector.HostParameterSet;

				foreach (IParameter param in deviceParams)
				{
					foreach (var parameterName in parameterNames)
					{
						if (param.VisibleName == parameterName)
						{
							result.Add(param);
						}                        
					}
				}
			}

			return result.ToArray();
		}

		private static IParameter ObtainParameter(_3S.CoDeSys.DeviceObject.IConnector connector, string parameterName)
		{
			// Unlike FindAllParameters, a missing connector or parameter set is an error, reported
			// with the same message as a missing name.
			if (connector == null || connector.HostParameterSet == null)
				throw new Exception(string.Format(new Loc("Configuration:ERR_DeviceParamNotFound").Text, parameterName));
			
			IParameterSet deviceParams = connector.HostParameterSet;

			foreach (IParameter param in deviceParams)
			{
				if (param.VisibleName == parameterName)
				{
					return param;
				}
			}

			throw new Exception(string.Format(new Loc("Configuration:ERR_DeviceParamNotFound").Text, parameterName));
		}

		public static void AdjustDependentCanOpenParameters(_3S.CoDeSys.DeviceObject.IConnector connector, int numericAddress)
		{
			// A formula parameter is applied to the parameter directly before it, so the loop
			// carries prevParam and the set's first element is never patched.
			SortedList<uint, uint> cobIdsByPdoIndex = new SortedList<uint, uint>();
			uint emcyCobId = 0;
			var converter = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
			IParameterSet deviceParams = connector.HostParameterSet;

			IParameter prevParam = null;
			foreach (IParameter param in deviceParams)
			{
				if (ParameterValueContainsNodeIdFormula(param) && prevParam != null)
				{
					// Cuts the 9-character prefix and the last character, so "'$NODEID+16#180'"
					// becomes 16#180, and with address 5 the COB-ID is 0x180 + 5 = 0x185.
					var cobIdExpressionStr = param.Value.Substring(9, param.Value.Length - 10);
					var expressionValue = ConvertIecStringToInteger(cobIdExpressionStr);
					uint oldCobId = (uint) (expressionValue + numericAddress);

					if (prevParam.VisibleName.StartsWith("PDO"))
					{
						// cob id is in a parameter set
						uint pdoIndex = ConvertIecStringToInteger(prevParam.VisibleName.Substring(3));
						// A preceding parameter named PDO2 gives index 2; SortedList.Add throws if
						// two PDO parameters yield the same index.
						cobIdsByPdoIndex.Add(pdoIndex, oldCobId);
						UpdateCobIdInDataElement(prevParam.SubElements["COBID"], oldCobId);
					}
					else if (prevParam.VisibleName.Contains("Emergency"))
					{
						var paramEmcyCobId = prevParam.SubElements["EMCYCOBID"];                        
						// Written as USInt and without keeping any existing top bits, unlike the
						// UDInt writes of UpdateCobIdInDataElement.
						paramEmcyCobId.Value = converter.GetInteger(oldCobId, TypeClass.USInt);

						emcyCobId = oldCobId;
					}
					else
					{
						// A formula after any other kind of parameter aborts the whole adjustment.
						throw new Exception(string.Empty);
					}
					    
				}
				prevParam = param;
			}
				
			// Needs cobIdsByPdoIndex filled by the loop above; entries whose Index has no recorded
			// PDO stay unchanged.
			var pdoMappingParameters = FindAllParameters(connector, "Disable PDO", "Set and enable COB-ID");

			foreach (var parameter in pdoMappingParameters)
			{
				var pdoIndex = ConvertIecStringToInteger(parameter.SubElements["Index"].Value);

				if (cobIdsByPdoIndex.ContainsKey(pdoIndex))
				{
					UpdateCobIdInDataElement(parameter.SubElements["Value"], cobIdsByPdoIndex[pdoIndex]);
				}
			}

			// Zero means no emergency COB-ID was found, so a computed COB-ID of 0 also skips this
			// step.
			if (emcyCobId != 0)
			{
				var pdoEmcyParameters = FindAllParameters(connector, "Disable Emcy CobID", "Set Emcy CobID");

				foreach (var parameter in pdoEmcyParameters)
				{
					UpdateCobIdInDataElement(parameter.SubElements["Value"], emcyCobId);
				}
			}

			// Throws if NODEIDSAVED is absent, after all the COB-ID edits above have already been
			// made.
			var nodeIdSavedParam = ObtainParameter(connector, "NODEIDSAVED");
			nodeIdSavedParam.Value = numericAddress.ToString();                        
		}
	}
}
