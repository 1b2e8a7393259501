/*
 * The simple types of the SME namespace (city, country, county, postCode, street, yesNo) and the
 * attribute classes that describe them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

using Sage.Common.Syndication.Properties;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Maps the simple types of the SME namespace to the attribute classes that describe them.
    /// </summary>
    public static class SMESimpleTypes
    {
        private static readonly Dictionary<string, Type> _oTypes = new Dictionary<string, Type>
        {
            { Resources.CityType, typeof(SMECityPropertyAttribute) },
            { Resources.CountryType, typeof(SMECountryPropertyAttribute) },
            { Resources.CountyType, typeof(SMECountyPropertyAttribute) },
            { Resources.PostCodeType, typeof(SMEPostCodePropertyAttribute) },
            { Resources.StreetType, typeof(SMEStreetPropertyAttribute) },
            { Resources.YesNoType, typeof(SMEYNPropertyAttribute) },
        };

        /// <summary>
        /// Returns whether the qualified name is one of the simple types of the SME namespace.
        /// </summary>
        public static bool IsSimpleType(XmlQualifiedName type)
        {
            return type.Namespace == SMEPropertyAttribute.SMENamespace && GetSMESimpleTypeFromXSDType(type.Name) != null;
        }

        /// <summary>
        /// The parameterless constructor of the attribute class for an SME simple type name
        /// (with or without the "--type" suffix), or null.
        /// </summary>
        public static ConstructorInfo GetSMESimpleTypeFromXSDType(string name)
        {
            Type type;
            return _oTypes.TryGetValue(SMERuntimeObjectProperty.NormaliseName(name), out type) ? type.GetConstructor(Type.EmptyTypes) : null;
        }
    }
}
