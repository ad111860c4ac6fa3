using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Allavik.Pattern.Mvvm
{
    /// <summary>
    /// Represents collection of rules for binding a model property to a view model property.
    /// </summary>
    public class ModelPropertyBindingRuleSet
    {
        /// <summary>
        /// The rules are copied into a read-only wrapper at construction, so the order and content
        /// of a set never change afterwards.
        /// </summary>
        private readonly ReadOnlyCollection<ModelPropertyBindingRule> rules;

        /// <summary>
        /// Unless replaced through DefaultRuleSet or overridden per type, every model type is bound
        /// with just the IdPropertyBindingRule.
        /// </summary>
        private static ModelPropertyBindingRuleSet defaultRuleSet = new ModelPropertyBindingRuleSet(new ModelPropertyBindingRule[]
        {
            new IdPropertyBindingRule(),
        });
        /// <summary>
        /// Gets or sets the rule set that is used by default for binding a model property to a view model property. This is static property.
        /// </summary>
        public static ModelPropertyBindingRuleSet DefaultRuleSet
        {
            get { return defaultRuleSet; }
            set
            {
                // Null is rejected so that GetOfModelType can always return a usable set for types
                // that have no entry.
                if (value == null)
                {
                    throw Error.ArgumentNull("value");
                }
                defaultRuleSet = value;
            }
        }

        /// <summary>
        /// Keyed by exact Type, so a set registered for a base type is not found for a derived
        /// type; such lookups fall back to the default set. The dictionary has no locking, so
        /// registration and lookup are meant for a single thread.
        /// </summary>
        private static Dictionary<Type, ModelPropertyBindingRuleSet> ruleSets = new Dictionary<Type, ModelPropertyBindingRuleSet>();
        /// <summary>
        /// Gets the rule set applied to the model of specified type.
        /// </summary>
        /// <remarks>
        /// This returns the rule set set using <see cref="SetOfModelType"/> or <see cref="DefaultRuleSet"/> if not set.
        /// </remarks>
        /// <param name="modelType">The specified model type.</param>
        /// <returns>
        /// Rule set of the specified model. If not exists, <see cref="DefaultRuleSet"/>.
        /// </returns>
        public static ModelPropertyBindingRuleSet GetOfModelType(Type modelType)
        {
            if (modelType == null)
            {
                throw Error.ArgumentNull("modelType");
            }
            ModelPropertyBindingRuleSet ruleSet;
            if (!ruleSets.TryGetValue(modelType, out ruleSet))
            {
                // The default is read at lookup time, so changing DefaultRuleSet later also
                // affects every type without its own entry.
                return defaultRuleSet;
            }
            return ruleSet;
        }
        /// <summary>
        /// Sets the rule set applied to the model of specified type.
        /// </summary>
        /// <param name="modelType">The specified model type.</param>
        /// <param name="ruleSet">The rule set.</param>
        public static void SetOfModelType(Type modelType, ModelPropertyBindingRuleSet ruleSet)
        {
            if (modelType == null)
            {
                throw Error.ArgumentNull("modelType");
            }
            if (ruleSet == null)
            {
                throw Error.ArgumentNull("ruleSet");
            }
            // Registering the same type again replaces the earlier set.
            ruleSets[modelType] = ruleSet;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelPropertyBindingRuleSet" /> class.
        /// </summary>
        /// <param name="rules">The collection of rules consisted in the set.</param>
        public ModelPropertyBindingRuleSet(params ModelPropertyBindingRule[] rules)
        {
            if (rules == null)
            {
                throw Error.ArgumentNull("rules");
            }
            // Every element is checked before anything is stored, so a null rule fails
            // construction instead of failing later during evaluation.
            foreach (var rule in rules)
            {
                if (rule == null)
                {
                    throw Error.ArgumentElementNull("rules");
                }
            }
            // Cloning means that changes the caller makes to the passed array afterwards do not
            // reach the set.
            this.rules = new ReadOnlyCollection<ModelPropertyBindingRule>((ModelPropertyBindingRule[])rules.Clone());
        }

        /// <summary>
        /// Gets the collection of rules consisted in the set.
        /// </summary>
        /// <remarks>
        /// About collection, <see cref="ValueType.Equals(object)">Equals</see> method is used as to check an item exists.
        /// </remarks>
        /// <value>Collection of rules of the set.</value>
        public IEnumerable<ModelPropertyBindingRule> Rules
        {
            get { return rules; }
        }

        /// <summary>
        /// Determines whether the value of property of the model is read-only.
        /// </summary>
        /// <param name="property">The property of model to be targeted.</param>
        /// <returns>
        ///   <see langword="true" /> if the property is read-only; otherwise, <see langword="false" />.
        /// </returns>
        /// <seealso cref="ModelPropertyBindingRule.AsReadOnly"/>
        public bool AsReadOnly(PropertyDescriptor property)
        {
            if (property == null)
            {
                throw Error.ArgumentNull("property");
            }
            // Rules are asked in order and the first non-null answer wins. A rule returns null to
            // defer to later rules, and when every rule defers or the set is empty the property is
            // writable.
            bool? result = null;
            foreach (var rule in rules)
            {
                bool? ruleResult = rule.AsReadOnly(property);
                if (ruleResult != null)
                {
                    result = ruleResult;
                    break;
                }
            }
            return result ?? false;
        }
        /// <summary>
        /// Determines whether the modification of view model property causes the same one of model property.
        /// </summary>
        /// <param name="property">The property of model to be targeted.</param>
        /// <returns>
        ///   <see langword="true" /> if the view model property is synchronized with one of model property; otherwise, <see langword="false" />.
        /// </returns>
        public bool IsModelShared(PropertyDescriptor property)
        {
            if (property == null)
            {
                throw Error.ArgumentNull("property");
            }
            // This uses the same first-non-null-wins order as AsReadOnly. When no rule decides,
            // the view model value is not written back to the model.
            bool? result = null;
            foreach (var rule in rules)
            {
                bool? ruleResult = rule.IsModelShared(property);
                if (ruleResult != null)
                {
                    result = ruleResult;
                    break;
                }
            }
            return result ?? false;
        }
    }
}
