/*
 * Walks the statement tree of a program unit and checks mapped variables and direct addresses
 * against a shared Entries table. When an address is reserved, it attaches a warning or an error
 * to the node. The severity depends on whether the node is written, on the left of an assignment,
 * or read. The side of the assignment travels in a read-once field that
 * visit(IAssignmentExpression) sets and the check methods consume. Callee names of calls are
 * collected in CalledPous as the walk passes them.
 */
using _3S.CoDeSys.Core.LanguageModel;
using Zallanex.Automation.OEM.IOSummary;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
	internal class PouVisitor : IExprVisitor
	{
		private Assignements assignement;
		
		/// <summary>
		/// Reading this property resets the field to none. So a side set by
		/// visit(IAssignmentExpression) reaches only the first check that reads it, and later reads
		/// see none.
		/// </summary>
		private Assignements Assignement
		{
			get
			{
				Assignements toReturn = assignement;
				assignement = Assignements.none;
				return toReturn;
			}
			set { assignement = value; }
		}

		private Entries Entries { get; set; }

		/// <summary>
		/// The visitor only reads the given table. CalledPous starts empty for each visitor.
		/// </summary>
		public PouVisitor(Entries entries)
		{
			this.Entries = entries;
			this.CalledPous = new CalledPous();
		}

		#region IExprVisitor Members

		public void visit(IPragmaAssertion assertion) { }

		public void visit(IHasValueExpression hasvalue) { }

		public void visit(IHasAttributeExpression hasattribute) { }

		public void visit(IHasTypeExpression hastype) { }

		public void visit(IDefineStatement defstate) { }

		public void visit(IPragmaIfStatement pifst) { }

		public void visit(IPragmaOperatorExpression popexp) { }

		public void visit(IDefinedExpression defexp) { }

		public void visit(IPouReference pouref) { }

		public void visit(ITypeReference typeref) { }

		public void visit(IVariableReference varref) { }

		public void visit(IDefineReference defref) { }

		public void visit(IBreakPointStatement bpstate) { }

		/// <summary>
		/// Subtrees are visited in source order: the switch value, then each label and its body,
		/// then the else part.
		/// </summary>
		public void visit(ICaseStatement casest)
		{
			if (casest.Switch != null)
				casest.Switch.AcceptVisitor(this);

			foreach (ICase c in casest.Cases)
			{
				if (c.Label != null)
					c.Label.AcceptVisitor(this);

				if (c.Controlled != null)
					c.Controlled.AcceptVisitor(this);
			}

			if (casest.Else != null)
				casest.Else.AcceptVisitor(this);
		}

		public void visit(ICaseLabelStatement caselabel)
		{
			foreach (IExpression expr in caselabel.cases)
			{
				expr.AcceptVisitor(this);
			}
		}

		public void visit(ICaseRangeExpression caserange)
		{
			if (caserange.Low != null)
				caserange.Low.AcceptVisitor(this);

			if (caserange.High != null)
				caserange.High.AcceptVisitor(this);
		}

		public void visit(IEmptyStatement empty) { }

		public void visit(IGlobalScopeExpression globexp) { }

		/// <summary>
		/// Dereference, component and index accesses are not descended into, so variables reached
		/// through them are not checked.
		/// </summary>
		public void visit(IDeRefAccessExpression deref) { }

		public void visit(ICompoAccessExpression compo) { }

		public void visit(IIndexAccessExpression indexaccess) { }

		public void visit(IVariableExpression variable)
		{
			// An unmapped variable returns without reading Assignement, so a pending side stays
			// set.
			if (!IOUsedRules.VariablesMapping.ContainsKey(variable.Name))
				return;

			string variableMapping = IOUsedRules.VariablesMapping[variable.Name];
			ListOfEntryUsage listOfUsage;
			bool isError;

			if (Entries.IsUsed(variableMapping.ToString(), out listOfUsage, out isError))
			{
				// A mapped output address whose matching rows include an error-flagged form is an
				// error only when written. Read or unknown use adds nothing, and the switch below
				// is not reached.
				if( variableMapping.Contains("Q") && isError)
				{
					if (Assignement != Assignements.left)
						return;
					variable.AddError(string.Format(BuildConfiguration.Resources.M258BuildConfiguration.AddressReserved, variable.Name, listOfUsage.ListOfDevice));
					return;
				}

				// Otherwise a write is an error, and a read or unknown use is a warning.
				switch (Assignement)
				{
					case Assignements.none:
						variable.AddWarning(string.Format(BuildConfiguration.Resources.M258BuildConfiguration.AddressReserved, variable.Name, listOfUsage.ListOfDevice));
						break;
					case Assignements.left:
						variable.AddError(string.Format(BuildConfiguration.Resources.M258BuildConfiguration.AddressReserved, variable.Name, listOfUsage.ListOfDevice));
						break;
					case Assignements.right:
						variable.AddWarning(string.Format(BuildConfiguration.Resources.M258BuildConfiguration.AddressReserved, variable.Name, listOfUsage.ListOfDevice));
						break;
				}
			}
		}

		public void visit(IAddressExpression address)
		{
			ListOfEntryUsage listOfUsage;
			bool isError;

			// The address text is compared with the % forms built by Entries.Add.
			if(Entries.IsUsed(address.ToString(), out listOfUsage, out isError))
			{
				// For output addresses, a write is an error and anything else a warning. Memory
				// addresses are checked only when written: an error if any matching row is
				// error-flagged, otherwise a warning. Other locations add nothing.
				switch (address.DirectAddress.Location)
				{
					case DirectVariableLocation.Q:
						switch (Assignement)
						{
							case Assignements.none:
							case Assignements.right:
								address.AddWarning(string.Format(BuildConfiguration.Resources.M258BuildConfiguration.AddressReserved, address.ToString(), listOfUsage.ListOfDevice));
								break;
							case Assignements.left:
								address.AddError(string.Format(BuildConfiguration.Resources.M258BuildConfiguration.AddressReserved, address.ToString(), listOfUsage.ListOfDevice));
								break;
						}
						break;
					case DirectVariableLocation.M:
						if (Assignement != Assignements.left)
							return;

						if (isError) address.AddError(string.Format(BuildConfiguration.Resources.M258BuildConfiguration.AddressReserved, address.ToString(), listOfUsage.ListOfDevice));
						else address.AddWarning(string.Format(BuildConfiguration.Resources.M258BuildConfiguration.AddressReserved, address.ToString(), listOfUsage.ListOfDevice));
						break;
				}
			}
		}

		public void visit(ILiteralExpression literal) { }

		public void visit(IBaseExpression baseexp) { }

		public void visit(IThisExpression thisexp) { }

		public void visit(IConversionExpression conv) { }

		public void visit(IOperatorExpression op)
		{
			foreach (IExpression operand in op.Operands)
			{
				operand.AcceptVisitor(this);
			}
		}

		public void visit(ICallExpression call)
		{
			// Input and output assignments pass through visit(IAssignmentExpression), so an output
			// target counts as written.
			this.CalledPous.Add(call.Callee.ToString());

			if (call.Condition != null)
				call.Condition.AcceptVisitor(this);

			foreach (IAssignmentExpression assign in call.InputAssigns)
			{
				assign.AcceptVisitor(this);
			}

			foreach (IAssignmentExpression assign in call.OutputAssigns)
			{
				assign.AcceptVisitor(this);
			}
		}

		public void visit(IExpressionStatement expstat)
		{
			expstat.Expr.AcceptVisitor(this);
		}

		public void visit(IPragmaStatement pragma) { }

		public void visit(ICommentStatement comment) { }

		public void visit(ILabelStatement label) { }

		public void visit(IJumpStatement gotost) { }

		public void visit(IReturnStatement returnst) { }

		public void visit(IIfStatement ifst)
		{
			if (ifst.Condition != null)
				ifst.Condition.AcceptVisitor(this);

			if (ifst.IfThen != null)
				ifst.IfThen.AcceptVisitor(this);

			if (ifst.IfElse != null)
				ifst.IfElse.AcceptVisitor(this);
		}

		public void visit(IAssignmentExpression assign)
		{
			// For x := y, x is checked as left and may get an error, while y is checked as right
			// and gets at most a warning. If the left side consumes nothing, setting right
			// overwrites the leftover left.
			Assignement = Assignements.left;
			assign.LValue.AcceptVisitor(this);
			Assignement = Assignements.right;
			assign.RValue.AcceptVisitor(this);
		}

		public void visit(ISequenceStatement seq)
		{
			foreach (IStatement stat in seq.Statements)
			{
				stat.AcceptVisitor(this);
			}
		}

		public void visit(IContinueStatement cont) { }

		public void visit(IExitStatement exit) { }

		/// <summary>
		/// The start value, condition, counter, step and body are visited in this order. Only the
		/// start assignment's target is seen as written.
		/// </summary>
		public void visit(IForStatement forloop)
		{
			if (forloop.CounterStart != null)
				forloop.CounterStart.AcceptVisitor(this);

			if (forloop.Condition != null)
				forloop.Condition.AcceptVisitor(this);

			if (forloop.Counter != null)
				forloop.Counter.AcceptVisitor(this);

			if (forloop.By != null)
				forloop.By.AcceptVisitor(this);

			if (forloop.Controlled != null)
				forloop.Controlled.AcceptVisitor(this);
		}

		/// <summary>
		/// The condition is checked before the body, although a repeat loop evaluates it after the
		/// body.
		/// </summary>
		public void visit(IRepeatStatement repeat)
		{
			if (repeat.Condition != null)
				repeat.Condition.AcceptVisitor(this);

			if (repeat.Controlled != null)
				repeat.Controlled.AcceptVisitor(this);
		}

		public void visit(IWhileStatement whilst)
		{
			if (whilst.Condition != null)
				whilst.Condition.AcceptVisitor(this);

			if (whilst.Controlled != null)
				whilst.Controlled.AcceptVisitor(this);
		}

		/// <summary>
		/// Filled by visit(ICallExpression) and read after the walk.
		/// </summary>
		internal CalledPous CalledPous { get; private set; } 
		#endregion

		/// <summary>
		/// none means no side is pending; it is the value the Assignement getter leaves behind.
		/// </summary>
		private enum Assignements : ushort
		{
			none,
			left,
			right
		}
	}
}
