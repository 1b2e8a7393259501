/*
 * Wraps an array of actions with positional access and builds an id index over every action and,
 * recursively, all of its children. A null array becomes an empty one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Properties = Sage.Common.Syndication.Properties;

namespace Sage.Common.Actions
{
	public class Actions : IEnumerable 
	{
		public Actions(Action[] actions)
        {
			_oIdToAction = new Dictionary<int, Action>();
            if (actions == null)
				_oActions = new Action[0];
			else
				_oActions = actions;
			foreach (Action action in _oActions)
			{
				// The id index is built only here, once, at construction.
				AddAction(action);
			}
		}

		public Action[] Array 
		{
			get
			{ 
				return _oActions; 
			}
		}

		public int Length
		{
			get
			{
				return _oActions.Length;
			}
		}

		public Action this[int index]
		{
			get
			{
				return _oActions[index];
			}
			set
			{
				_oActions[index] = value;
			}
		}

		public Action FindAction(int id)
		{
			Action action;
			// An unknown id gives null rather than an exception.
			if (!_oIdToAction.TryGetValue(id, out action))
				return null;

			return action;
		}

		private void AddAction(Action action) 
		{
			// Parents are indexed before their children, so on a duplicate id the later action,
			// such as a child sharing its parent's id, replaces the earlier one.
			_oIdToAction[action.Id] = action;
			if (action.Children != null)
				foreach (Action child in action.Children)
				{
					AddAction(child);
				}
		}

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _oActions.GetEnumerator();
		}

		#endregion

		private Action[] _oActions;
		private Dictionary<int, Action> _oIdToAction;
	}
}
