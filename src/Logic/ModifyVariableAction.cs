/*
 * Applies an assignment or arithmetic operation to a target variable's container when Play runs.
 * The operands come either from other variable components or from inline containers. Reference1
 * and Reference2 choose, for each operand, whether it comes from source1/source2 or from
 * container1/container2. The "To" actions and Set combine the target's own container with the
 * first operand. Addition, Division, Multiplication and Substraction instead combine the two
 * operands and overwrite the target. The public predicate methods are named by Inspect and
 * Restrict attributes to decide which properties and actions the inspector offers.
 */
using UnityEngine;
using System.Collections;
using Logic;
using System.Collections.Generic;

namespace Logic
{
	[AddComponentMenu("")]
	[Inspector.AdvancedInspector]
	[Inspector.Descriptor(Name = "Modify Variable")]
	public class ModifyVariableAction : LogicAction
	{
		[UnityEngine.SerializeField]
		VariableBehaviour target;
		[UnityEngine.SerializeField]
		Variable.VariableAction action;
		[UnityEngine.SerializeField]
		Variable.VariableReference reference1;
		[UnityEngine.SerializeField]
		VariableBehaviour source1;
		[UnityEngine.SerializeField]
		Variable.VariableContainer container1;
		[UnityEngine.SerializeField]
		Variable.VariableReference reference2;
		[UnityEngine.SerializeField]
		VariableBehaviour source2;
		[UnityEngine.SerializeField]
		Variable.VariableContainer container2 = new Variable.VariableContainer();

		public bool IsTarget()
		{
			return target != null;
		}

		/// <summary>
		/// Builds the list of actions offered for the target's type. No target gives an empty list,
		/// and Set is always offered. Boolean, Bounds and Rect targets get only Set, while String
		/// adds Addition and AdditionTo. Every other type also gets division, multiplication and
		/// subtraction in both forms, nine entries in all.
		/// </summary>
		public IList RestrictAction()
		{
			List<object> values = new List<object>();
			
			if(target == null)
			{
				return values;
			}
			
			values.Add(Variable.VariableAction.Set);
			
			if(target.Type != Variable.VariableType.Boolean && target.Type != Variable.VariableType.Bounds && target.Type != Variable.VariableType.Rect)
			{
				values.Add(Variable.VariableAction.Addition);
				values.Add(Variable.VariableAction.AdditionTo);
				if(target.Type != Variable.VariableType.String)
				{
					values.Add(Variable.VariableAction.Division);
					values.Add(Variable.VariableAction.DivisionTo);
					values.Add(Variable.VariableAction.Multiplication);
					values.Add(Variable.VariableAction.MultiplicationTo);
					values.Add(Variable.VariableAction.Substraction);
					values.Add(Variable.VariableAction.SubstractionTo);
				}
			}
			
			return values;
		}

		public bool IsRefVariable()
		{
			return reference1 == Variable.VariableReference.Variable;
		}

		/// <summary>
		/// True for the four two-operand actions, which are the ones Play reads a second operand
		/// for.
		/// </summary>
		public bool ShowSecondReference()
		{
			if(action == Variable.VariableAction.Addition || action == Variable.VariableAction.Division || action == Variable.VariableAction.Multiplication || action == Variable.VariableAction.Substraction)
			{
				return true;
			}
			return false;
		}

		public bool ShowSecondVariable()
		{
			// Both checks require ShowSecondReference, so a leftover reference2 setting has no
			// effect while a single-operand action is chosen.
			if(!ShowSecondReference())
			{
				return false;
			}
			return reference2 == Variable.VariableReference.Variable;
		}
		
		public bool ShowSecondContainer()
		{
			if(!ShowSecondReference())
			{
				return false;
			}
			return reference2 == Variable.VariableReference.Value;
		}

		[Inspector.Inspect]
		public VariableBehaviour Target
		{
			get 
			{ 
				return this.target; 
			}
			set 
			{ 
				this.target = value; 
			}
		}

		[Inspector.Restrict("RestrictAction")][Inspector.Inspect("IsTarget")]
		public Variable.VariableAction Action
		{
			get 
			{ 
				return this.action; 
			}
			set 
			{ 
				this.action = value; 
			}
		}

		[Inspector.Inspect]
		public Variable.VariableReference Reference1
		{
			get 
			{ 
				return this.reference1; 
			}
			set 
			{ 
				this.reference1 = value; 
			}
		}

		[Inspector.Inspect("IsRefVariable",false)][Inspector.DisplayAsParent]
		public Variable.VariableContainer Container1
		{
			get 
			{ 
				return this.container1; 
			}
			set 
			{ 
				this.container1 = value; 
			}
		}

		[Inspector.Inspect("ShowSecondReference")]
		public Variable.VariableReference Reference2 
		{
			get 
			{ 
				return this.reference2; 
			}
			set 
			{ 
				this.reference2 = value; 
			}
		}

		[Inspector.Inspect("IsRefVariable")]
		public VariableBehaviour Source1
		{
			get 
			{ 
				return this.source1; 
			}
			set 
			{ 
				this.source1 = value; 
			}
		}

		[Inspector.Inspect("ShowSecondContainer")][Inspector.DisplayAsParent]
		public Variable.VariableContainer Container2
		{
			get 
			{ 
				return this.container2; 
			}
			set 
			{ 
				this.container2 = value; 
			}
		}

		[Inspector.Inspect("ShowSecondVariable")]
		public VariableBehaviour Source2
		{
			get 
			{ 
				return this.source2; 
			}
			set 
			{ 
				this.source2 = value; 
			}
		}






		/// <summary>
		/// Compares only the first source with the target; a mismatched second source or an inline
		/// container produces no warning.
		/// </summary>
		public Inspector.HelpAttribute Help()
		{
			if(source1 == null || target == null)
			{
				return null;
			}
			
			if(source1.Type != target.Type)
			{
				return new Inspector.HelpAttribute(Inspector.HelpType.Warning,"The target variable and the source variable are not from the same type. Be sure their type can be implicitly cast from one to another.");
			}
			return null;
		}

		public override bool Play()
		{
			// Without a target nothing is modified and false is returned; the same happens below
			// when a source variable that the references call for is missing.
			if(target == null)
			{
				return false;
			}
			
			Variable.VariableContainer left;
			
			// With reference1 set to Value, left is container1 itself, so an inline constant
			// serves as the operand without any variable component.
			if(reference1 == Variable.VariableReference.Variable)
			{
				if(source1 == null)
				{
					return false;
				}
				
				left = source1.Container;
			}
			else
			{
				left = container1;
			}
			
			// Here the target is also an operand: Modify receives the target's current container
			// first and left second, and its result replaces the target's container.
			if(action == Variable.VariableAction.AdditionTo || action == Variable.VariableAction.DivisionTo || action == Variable.VariableAction.MultiplicationTo || action == Variable.VariableAction.SubstractionTo || action == Variable.VariableAction.Set)
			{
				target.Container = Variable.VariableContainer.Modify(target.Container,left,action);
			}
			else
			{
				
				Variable.VariableContainer right;
				
				if(reference2 == Variable.VariableReference.Variable)
				{
					if(source2 == null)
					{
						return false;
					}
					
					right = source2.Container;
				}
				else
				{
					right = container2;
				}
				
				// The target's old value is not read in this branch; for example, Substraction
				// with left 10 and right 4 passes (10, 4) and stores the result in the target.
				target.Container = Variable.VariableContainer.Modify(left,right,action);
			}
			return true;
		}
	}
}
