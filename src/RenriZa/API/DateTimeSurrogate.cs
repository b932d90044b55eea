/*
 * A data-contract surrogate that changes nothing on type mapping or deserialization and acts only
 * when an object is serialized. There it replaces DateTime.MinValue, whether passed directly or
 * held in a writable public DateTime property, with DateTime.MinValue.ToUniversalTime(), so the
 * written value carries DateTimeKind.Utc.
 */
using DecisionsFramework.ServiceLayer.Utilities;

using System.CodeDom;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System;

namespace RenriZa.API
{
    public class DateTimeSurrogate : IDataContractSurrogate
    {
        #region IDataContractSurrogate Members

        public object GetCustomDataToExport(Type clrType, Type dataContractType)
        {
            return null;
        }

        public object GetCustomDataToExport(MemberInfo memberInfo, Type dataContractType)
        {
            return null;
        }

        /// <summary>
        /// Returning the type itself means no type is substituted in the contract.
        /// </summary>
        public Type GetDataContractType(Type type)
        {
            return type;
        }

        public object GetDeserializedObject(object obj, Type targetType)
        {
            return obj;
        }

        public void GetKnownCustomDataTypes(Collection<Type> customDataTypes) { }

        public object GetObjectToSerialize(object obj, Type targetType)
        {
            if (obj is DateTime)
            {
                DateTime value = (DateTime) obj;
                // Only the exact MinValue is changed; every other DateTime is returned unchanged.
                if (value == DateTime.MinValue)
                    value = DateTime.MinValue.ToUniversalTime();
                return value;
            }
            else if (obj == null)
            {
                return null;
            }
            else
            {
                // Covers public instance properties typed exactly DateTime (not DateTime?) that
                // are writable and currently MinValue; the object is changed in place and then
                // returned.
                var dateTimeProps = obj.GetType().GetProperties().Where(p => p.PropertyType == typeof(DateTime) && p.CanWrite && (DateTime)p.GetValue(obj, null) == DateTime.MinValue);
                dateTimeProps.ToList().ForEach(p => p.SetValue(obj, DateTime.MinValue.ToUniversalTime(), null));
                return obj;
            }
        }

        public Type GetReferencedTypeOnImport(string typeName, string typeNamespace, object customData)
        {
            return null;
        }

        public CodeTypeDeclaration ProcessImportedType(CodeTypeDeclaration typeDeclaration, CodeCompileUnit compileUnit)
        {
            return typeDeclaration;
        }

        #endregion
    }
}
