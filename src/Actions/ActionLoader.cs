/*
 * Maps element names to action types and builds an action list from XML, creating and loading one
 * action for each recognised element. The mapping is static, so types registered at any point are
 * used by every later Load in the process.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Sage.Common.Actions
{
    public static class ActionLoader
    {
        #region XML Constants
        internal class XmlConstants
        {
            public const string Actions = "actions";
            public const string Method = "method";
            public const string Assign = "assign";
        }
        #endregion

        #region Members

        /// <summary>
        /// Keys compare case-insensitively, so "Method" and "method" find the same type.
        /// </summary>
        private static Dictionary<string, Type> _oNameToAction = new Dictionary<string, Type>(StringComparer.InvariantCultureIgnoreCase);

        #endregion

        #region Constructors
        static ActionLoader()
        {
            // Add the built-in actions.
            _oNameToAction[ActionLoader.XmlConstants.Assign] = typeof(AssignAction);
            _oNameToAction[ActionLoader.XmlConstants.Method] = typeof(MethodAction);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Adds or replaces a mapping; registering a built-in name such as assign replaces the
        /// built-in type.
        /// </summary>
        public static void RegisterAction(string name, Type action)
        {
            _oNameToAction[name] = action;
        }

        /// <summary>
        /// Returns null for unknown names; the mapped type needs a public parameterless constructor
        /// for Activator to create it.
        /// </summary>
        public static Action CreateInstance(string name)
        {
            Type actionType;
            if (!_oNameToAction.TryGetValue(name, out actionType))
            {
                return null;
            }

            return (Action)Activator.CreateInstance(actionType);
        }

        public static Actions Load(XmlReader reader)
        {
            List<Action> actions = new List<Action>();

            // Depth of the starting node; an end tag at this depth or above ends the loop, while
            // deeper end tags belong to nested content.
            int start = reader.Depth;
            bool actionsFound = false;
            // Skip has already moved to the next node, so the loop reads on only when nothing was
            // skipped.
            bool skipped = false;
            while (skipped ? !reader.EOF : reader.Read())
            {
                skipped = false;
                if (reader.NodeType == XmlNodeType.Whitespace) continue;

                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Depth > start) 
                        continue;
                    
                    break;
                }

                string name = reader.LocalName;
                Action action = ActionLoader.CreateInstance(name);
                if (action != null)
                {
                    action.Load(reader);
                    actions.Add(action);
                }
                else if (actionsFound)
                {
                    reader.Skip();
                    skipped = true;
                }
                else if (String.Compare(name, XmlConstants.Actions, true) == 0)
                {
                    // The actions wrapper has no registered type, so it is recognised by name here
                    // and only switches skipping on.
                    actionsFound = true;
                }
            }

            return new Actions(actions.ToArray());
        }

        #endregion
    }
}
