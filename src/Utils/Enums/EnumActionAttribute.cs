/*
 * Field attribute holding an enum Type, for a Unity property drawer to read when drawing the
 * marked field.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Utils.Enums
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
    public class EnumActionAttribute : PropertyAttribute
    {
        public Type enumType;

        public EnumActionAttribute(Type enumType)
        {
            this.enumType = enumType;
        }
    }
}
