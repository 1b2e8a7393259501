using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using System.Text;
using System.Xml;
using Sage.Utilities.DynamicCode;
using System.IO;
using Sage.Common.Metadata;
using Sage.Common.Metadata.Model;

namespace Sage.Common.Actions
{
    /// <summary>
    /// A wrapper class for selecting the correct <see cref="IActionProcessor"/>
    /// instance to use for a given set of <see cref="Action"/>s.
    /// </summary>
    public static class ActionProcessor
    {
        #region Class Fields
        /// <summary>
        /// The collection of <see cref="IActionProcessor"/>s by an 
        /// <see cref="ActionProcessorInstanceKey"/>.
        /// </summary>
        private static Dictionary<ActionProcessorInstanceKey, IActionProcessor> _oTypeToInstance
            = new Dictionary<ActionProcessorInstanceKey, IActionProcessor>();
        #endregion
        #region Constructors
        #endregion

        #region Class Delegates
        #endregion

        #region Class Events
        #endregion

        #region Class Properties and Indexers
        #endregion

        #region Class Methods
        #region Process()

        /// <summary>
        /// Processes the specified resource with the given source object.
        /// </summary>
        /// <param name="resourceManager">The params from the resource manager.</param>
        /// <param name="resource">The resource to load.</param>
        /// <param name="source">The source object.</param>
        /// <param name="target">The target object.</param>
        public static void Process(
            ResourceManager resourceManager, string resource, object source, object target)
        {
            ActionProcessor.Process(resourceManager, resource, source, target, typeof(TargetObjectActionBuilder));
        }
        /// <summary>
        /// Processes the specified resource with the given source object.
        /// </summary>
        /// <param name="resourceManager">The params from the resource manager.</param>
        /// <param name="resource">The resource to load.</param>
        /// <param name="source">The source object.</param>
        /// <param name="targetActionBuilder">The type of the target action builder.</param>
        public static void Process(
            ResourceManager resourceManager, string resource, object source, Type targetActionBuilder)
        {
            ActionProcessor.Process(resourceManager, resource, source, null, targetActionBuilder);
        }
        /// <summary>
        /// Processes the specified resource with the given source object.
        /// </summary>
        /// <param name="resourceManager">The params from the resource manager.</param>
        /// <param name="resource">The resource to load.</param>
        /// <param name="source">The source object.</param>
        /// <param name="target">The target object.</param>
        /// <param name="targetActionBuilder">The type of the target action builder.</param>
        public static void Process(
            ResourceManager resourceManager, string resource, object source, object target, Type targetActionBuilder)
        {
            ActionProcessor.Process(resourceManager, resource, source, target, targetActionBuilder, null);
        }
        /// <summary>
        /// Processes the specified resource with the given source object.
        /// </summary>
        /// <param name="resourceManager">The params from the resource manager.</param>
        /// <param name="resource">The resource to load.</param>
        /// <param name="source">The source object.</param>
        /// <param name="target">The target object.</param>
        /// <param name="targetActionBuilder">The type of the target action builder.</param>
        /// <param name="context">An optional context object to use when processing.</param>
        public static void Process(ResourceManager resourceManager, string resource, object source, object target,
                                   Type targetActionBuilder, object context)
        {
            IActionProcessor oActionProcessor;
            ActionProcessorInstanceKey key = new ActionProcessorInstanceKey(source.GetType(), (target == null) ? null : target.GetType(), targetActionBuilder);
            lock (ActionProcessor._oTypeToInstance)
            {
                if (!ActionProcessor._oTypeToInstance.TryGetValue(key, out oActionProcessor))
                {
                    oActionProcessor = null;
                }
            }
            if (oActionProcessor != null)
            {
                oActionProcessor.Process(source, target, context);
            }
            else
            {
                lock (ActionProcessor._oTypeToInstance)
                {
                    key = new ActionProcessorInstanceKey(source.GetType(), (target == null) ? null : target.GetType(), targetActionBuilder);
                    if (ActionProcessor._oTypeToInstance.TryGetValue(key, out oActionProcessor))
                    {
                        oActionProcessor.Process(source, target, context);
                    }
                    else
                    {
                        using (StringReader actions = new StringReader(resourceManager.GetString(resource)))
                        {
                            XmlReader reader = XmlReader.Create(actions);
                            ActionProcessor.Process(reader, source, target, targetActionBuilder, context);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Processes the specified file with the given source object.
        /// </summary>
        /// <param name="reader">The actions file reader.</param>
        /// <param name="source">The source object.</param>
        /// <param name="target">The target object.</param>
        /// <param name="targetActionBuilder">The type of the target action builder.</param>
        public static void Process(XmlReader reader, object source, object target, Type targetActionBuilder)
        {
            ActionProcessor.Process(reader, source, target, targetActionBuilder, null);
        }

        /// <summary>
        /// Processes the specified file with the given source object.
        /// </summary>
        /// <param name="source">The source object.</param>
        /// <param name="target">The target object.</param>
        /// <param name="context">An optional context object to use when processing.</param>
        /// <param name="reader">The actions file reader.</param>
        /// <param name="targetActionBuilder">The type of the target action builder.</param>
        public static void Process(XmlReader reader, object source, object target, Type targetActionBuilder, object context)
        {
            IActionProcessor oActionProcessor = ActionProcessor.GetProcessor(reader, source.GetType(), target, targetActionBuilder);
            oActionProcessor.Process(source, target, context);
        }

        /// <summary>
        /// Gets the processor for the given type.
        /// </summary>
        /// <param name="source">The source type.</param>
        /// <param name="target">The target object.</param>
        /// <param name="actions">The actions to process.</param>
        /// <returns>The processor instance.</returns>
        public static IActionProcessor GetProcessor(Action[] actions, Type source, object target) 
        {
            return ActionProcessor.GetProcessor(actions, source, target, new TargetObjectActionBuilder());
        }

        /// <summary>
        /// Gets the processor for the given type.
        /// </summary>
        /// <param name="source">The source type.</param>
        /// <param name="target">The target object.</param>
        /// <param name="targetActionBuilder">The target actions.</param>
        /// <param name="actions">The actions to process.</param>
        /// <returns>The processor instance.</returns>
        public static IActionProcessor GetProcessor(Action[] actions, Type source, object target, IObjectActionBuilder targetActionBuilder) 
        {
            return ActionProcessor.CreateActionProcessor(actions, source, target, targetActionBuilder);
        }

        /// <summary>
        /// Gets the processor for the given type.
        /// </summary>
        /// <param name="reader">The actions file reader.</param>
        /// <param name="source">The source type.</param>
        /// <param name="target">The target object.</param>
        /// <returns>The processor instance.</returns>
        public static IActionProcessor GetProcessor(XmlReader reader, Type source, object target)
        {
            return ActionProcessor.GetProcessor(reader, source, target, typeof(TargetObjectActionBuilder));
        }

        /// <summary>
        /// Gets the processor for the given type.
        /// </summary>
        /// <param name="reader">The actions file reader.</param>
        /// <param name="source">The source type.</param>
        /// <param name="target">The target object.</param>
        /// <param name="targetActionBuilder">The type of the target action builder.</param>
        /// <returns>The processor instance.</returns>
        public static IActionProcessor GetProcessor(XmlReader reader, Type source, object target, Type targetActionBuilder)
        {
            IActionProcessor oActionProcessor;
            // Find our processor key.
            ActionProcessorInstanceKey key =
                new ActionProcessorInstanceKey(source, (target == null) ? null : target.GetType(), targetActionBuilder);
            // Try and find processor.
            lock (ActionProcessor._oTypeToInstance)
            {
                if (!ActionProcessor._oTypeToInstance.TryGetValue(key, out oActionProcessor))
                {
                    // None found. Create now.
                    IObjectActionBuilder oTargetActionBuilder = (IObjectActionBuilder)Activator.CreateInstance(targetActionBuilder);
                    oActionProcessor = ActionProcessor.CreateActionProcessor(reader, source, target, oTargetActionBuilder);
                    // Save this processor for future use.
                    ActionProcessor._oTypeToInstance[key] = oActionProcessor;
                }
            }
            return oActionProcessor;
        }
        #endregion

        #region CreateActionProcessor()
        /// <summary>
        /// Creates an <see cref="IActionProcessor"/> to process a set of <see cref="Action"/> objects.
        /// </summary>
        /// <param name="reader">The actions file reader.</param>
        /// <param name="source">The type of object that will be processed.</param>
        /// <param name="target">The target object to process.</param>
        /// <param name="targetActionBuilder">The target action builder.</param>
        /// <returns>An <see cref="IActionProcessor"/>.</returns>
        private static IActionProcessor CreateActionProcessor(XmlReader reader, Type source, object target, IObjectActionBuilder targetActionBuilder)
        {
            Action[] actions = ActionLoader.Load(reader).Array;
            // Parameters and expressions name source properties: resolve them against the source
            // type's metadata before the actions emit any code.
            ISMERuntimeObjectProperty metadata = MetadataManager.GetMetadata(source);
            foreach (Action a in actions)
            {
                a.SetMetadata(metadata);
            }
            return ActionProcessor.CreateActionProcessor(actions, source, target, targetActionBuilder);
        }

        /// <summary>
        /// Creates an <see cref="IActionProcessor"/> to process a set of <see cref="Action"/> objects.
        /// </summary>
        /// <param name="source">The type of object that will be processed.</param>
        /// <param name="target">The target object to process.</param>
        /// <param name="targetActionBuilder">The target action builder.</param>
        /// <returns>An <see cref="IActionProcessor"/>.</returns>
        private static IActionProcessor CreateActionProcessor(Action[] actions, Type source, object target, IObjectActionBuilder targetActionBuilder)
        {
            bool bTransientType = DynamicHelper.IsTransientType(source);
            if (!bTransientType && (target != null))
            {
                bTransientType = DynamicHelper.IsTransientType(target.GetType());
            }
            ModuleBuilder oModule = DynamicHelper.GetModuleBuilder(bTransientType);

            string sDynamicTypeName = "DynamicActionProcessor" + Guid.NewGuid().ToString("N");
            TypeBuilder oActionProcessorImpl = oModule.DefineType(sDynamicTypeName, 
                TypeAttributes.NotPublic);
            oActionProcessorImpl.AddInterfaceImplementation(typeof(IActionProcessor));
            Type[] parameterTypes = new Type[] { typeof(object), typeof(object), typeof(object) };
            string[] names = new string[] { "source", "target", "context" };
            MethodBuilder oMethod = oActionProcessorImpl.DefineMethod("Process", 
                MethodAttributes.Public | MethodAttributes.Virtual, 
                typeof(void), parameterTypes);
            IILGenerator generator = ILGeneratorFactory.GetIILGenerator(oMethod, parameterTypes, names);
            ISourceObjectActionBuilder oSourceActionBuilder = new SourceObjectActionBuilder();
            oSourceActionBuilder.Initialise(generator, source);
            targetActionBuilder.Initialise(generator, (target == null) ? null : target.GetType());

            if (actions != null)
            {
                foreach (Action a in actions)
                {
                    a.Process(oSourceActionBuilder, targetActionBuilder);
                }
            }
            oSourceActionBuilder.Finalise();
            targetActionBuilder.Finalise();

            generator.Emit(OpCodes.Ret);

            return (IActionProcessor)Activator.CreateInstance(oActionProcessorImpl.CreateType());
        }
        #endregion
        #endregion

        #region ActionProcessorInstanceKey Class
        /// <summary>
        /// An internal class to encapsulate a key to look up an instance of 
        /// an <see cref="IActionProcessor"/>.
        /// </summary>
        internal class ActionProcessorInstanceKey
        {
            #region Class Fields
            /// <summary>
            /// The type of source object.
            /// </summary>
            private Type _oSourceType;
            /// <summary>
            /// The type of target object.
            /// </summary>
            private Type _oTargetType;
            /// <summary>
            /// The type of the target action builder.
            /// </summary>
            private Type _oTargetActionBuilder;
            #endregion

            #region Constructors
            /// <summary>
            /// Creates a new <see cref="ActionProcessorInstanceKey"/>
            /// </summary>
            /// <param name="sourceType">The type of source object.</param>
            /// <param name="targetType">The type of target object.</param>
            /// <param name="targetActionBuilder">The type of the target action builder.</param>
            public ActionProcessorInstanceKey(Type sourceType, Type targetType, Type targetActionBuilder)
            {
                this._oSourceType = sourceType;
                this._oTargetType = targetType;
                this._oTargetActionBuilder = targetActionBuilder;
            }
            #endregion

            #region Class Delegates
            #endregion

            #region Class Events
            #endregion

            #region Class Properties and Indexers
            #endregion

            #region Class Methods
            #region Equals ()
            /// <summary>
            /// Checks if two keys are equal.
            /// </summary>
            /// <param name="obj">The other key.</param>
            /// <returns>True if the keys are equal, false otherwise.</returns>
            public override bool Equals(object obj)
            {
                ActionProcessorInstanceKey key = obj as ActionProcessorInstanceKey;
                if (key != null)
                {
                    return (key._oSourceType == this._oSourceType) &&
                           (key._oTargetType == this._oTargetType) &&
                           (key._oTargetActionBuilder == _oTargetActionBuilder);
                }
                return base.Equals(obj);
            }
            #endregion

            #region GetHashCode ()
            /// <summary>
            /// Gets the hash code for this key.
            /// </summary>
            /// <returns>The combined hash code of the key's types.</returns>
            public override int GetHashCode()
            {
                int iHash = this._oSourceType.GetHashCode();
                if (_oTargetType != null)
                {
                    iHash ^= this._oTargetType.GetHashCode();
                }
                if (_oTargetActionBuilder != null)
                {
                    iHash ^= this._oTargetActionBuilder.GetHashCode();
                }
                return iHash;
            }
            #endregion

            #endregion
        }
        #endregion
    }
}
