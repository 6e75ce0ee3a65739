/*
 * Stores a single variable of one of the ten kinds its switches handle (bool, int, float, string,
 * Vector2, Vector3, Vector4, Color, Rect, Bounds) in a Unity-serializable object. The type field
 * picks the kind, and the boxed Value property reads or writes it. The static Equal, Bigger, Add,
 * Substract, Multiply and Divide families each work in two steps. The container-versus-container
 * overload switches on the right operand's type, unboxes its value and calls a typed overload,
 * which then switches on the left operand's type. The operators, Compare and Modify all go through
 * these families, and among them only Modify's "To" and Set actions write into an existing
 * container.
 */
using Inspector;
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Variable
{
    /// <summary>
    /// Serializable, so Unity stores every backing field below together with type, not just the
    /// active one.
    /// </summary>
    [Serializable]
    [AdvancedInspector]
    public class VariableContainer
    {
        /// <summary>
        /// Selects which backing field Value reads and writes. Changing it converts nothing: the
        /// previous field keeps its data, and Value simply starts exposing a different field.
        /// </summary>
        [Inspect] public VariableType type;

        //The types of varaibles
        [SerializeField] private bool booleanValue = false;
        /// <summary>
        /// One private field per kind, each with a neutral default (false, 0, empty string, zero
        /// vectors, black, zero-size Rect and Bounds). Only the field matching type is reachable
        /// through Value.
        /// </summary>
        [SerializeField] private int integerValue = 0;
        [SerializeField] private float floatValue = 0.0f;
        [SerializeField] private string stringValue = string.Empty;
        [SerializeField] private Vector2 vector2Value = Vector2.zero;
        [SerializeField] private Vector3 vector3Value = Vector3.zero;
        [SerializeField] private Vector4 vector4Value = Vector4.zero;
        [SerializeField] private Color colorValue = Color.black;
        [SerializeField] private Rect rectValue = new Rect(0, 0, 0, 0);
        [SerializeField] private Bounds boundsValue = new Bounds(Vector3.zero, Vector3.zero);

        //What to do when changing the value of this object        

        [RuntimeResolve, Inspect]
        public object Value
        {
            // Boxes the field selected by type, so a caller gets a copy of a value-type field
            // rather than a reference into it. Any type value outside the ten handled cases yields
            // null.
            get
            {
                switch(type)
                {
                    default: return null;
                    case VariableType.Boolean: return booleanValue;
                    case VariableType.Bounds: return boundsValue;
                    case VariableType.Color: return colorValue;
                    case VariableType.Float: return floatValue;
                    case VariableType.Integer: return integerValue;
                    case VariableType.Rect: return rectValue;
                    case VariableType.String: return stringValue;
                    case VariableType.Vector2: return vector2Value;
                    case VariableType.Vector3: return vector3Value;
                    case VariableType.Vector4: return vector4Value;
                }
            }
            // Each case accepts the value only when its runtime type is exactly the one RealType
            // reports for that kind. Other values are skipped without an exception. For example,
            // assigning a boxed double 1.0 or an int 1 to a Float container leaves floatValue
            // unchanged.
            set
            {
                switch (type)
                {
                    // An unhandled type returns here, before the event below, so no listener is
                    // notified.
                    default: return;
                    case VariableType.Boolean: if (value is bool) booleanValue = (bool)value; break;
                    case VariableType.Bounds: if (value is Bounds) boundsValue = (Bounds)value; break;
                    case VariableType.Color: if (value is Color) colorValue = (Color)value; break;
                    case VariableType.Float: if (value is float) floatValue = (float)value; break;
                    case VariableType.Integer: if (value is int) integerValue = (int)value; break;
                    case VariableType.Rect: if (value is Rect) rectValue = (Rect)value; break;
                    case VariableType.String: if (value is string) stringValue = (string)value; break;
                    case VariableType.Vector2: if (value is Vector2) vector2Value = (Vector2)value; break;
                    case VariableType.Vector3: if (value is Vector3) vector3Value = (Vector3)value; break;
                    case VariableType.Vector4: if (value is Vector4) vector4Value = (Vector4)value; break;
                }

                // Reached for every handled type, even when the type check above rejected the
                // value or the value was the same as before. Listeners are told a set was
                // attempted, not that the data changed.
                if (OnValueChanged != null) { OnValueChanged(); }
            }
        }

        /// <summary>
        /// Raised by the Value setter. Modify's "To" and Set actions assign through Value, so they
        /// notify listeners of the left container.
        /// </summary>
        public event GenericEventHandler OnValueChanged;

        #region EqualPublicFunctions
        /// <summary>
        /// Maps a VariableCompare choice onto the overloaded operators, so the rules of Equal and
        /// Bigger decide the result. An unhandled comparor returns false.
        /// </summary>
        public static bool Compare(VariableContainer a, VariableContainer b, VariableCompare comparor)
        {
            switch (comparor)
            {
                default: return false;
                case VariableCompare.Equal: return a == b;
                case VariableCompare.NotEqual: return a != b;
                case VariableCompare.Bigger: return a > b;
                case VariableCompare.BiggerOrEqual: return a >= b;
                case VariableCompare.Smaller: return a < b;
                case VariableCompare.SmallerOrEqual: return a <= b;
            }
        }
        /// <summary>
        /// Plain actions return the result of Add, Divide, Multiply or Substract, which is usually
        /// a new container. Where an overload hands back a unchanged, the result is a itself. An
        /// unhandled action returns null.
        /// </summary>
        public static VariableContainer Modify(VariableContainer a, VariableContainer b, VariableAction action)
        {
            switch (action)
            {
                default: return null;
                case VariableAction.Addition: return Add(a, b);
                // The "To" actions compute a result container and then copy its Value into a
                // through the setter, so a keeps its own type and fires OnValueChanged. If the
                // result's value has a different kind, such as the Vector2 that Multiply(Float,
                // Vector2) builds, a's type check drops it and a keeps its old value.
                case VariableAction.AdditionTo: a.Value = Add(a, b).Value; return a;
                case VariableAction.Division: return Divide(a, b);
                case VariableAction.DivisionTo: a.Value = Divide(a, b).Value; return a;
                case VariableAction.Multiplication: return Multiply(a, b);
                case VariableAction.MultiplicationTo: a.Value = Multiply(a, b).Value; return a;
                case VariableAction.Substraction: return Substract(a, b);
                case VariableAction.SubstractionTo: a.Value = Substract(a, b).Value; return a;
                // Copies b's boxed value into a, but it only takes effect when b holds the exact
                // type a's kind expects. For example, setting an Integer container from a Float
                // container leaves the integer unchanged, though the event still fires.
                case VariableAction.Set: a.Value = b.Value; return a;
            }
        }
        #endregion

        #region Equal
        /// <summary>
        /// Returns the object-identity hash from the base class and does not look at the stored
        /// values.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Other containers go to Equal. Raw values are routed to the typed Equal overload matching
        /// their exact runtime type, so a boxed int 0 compared with a Boolean container holding
        /// false gives true.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is VariableContainer)
                return Equal(this, (VariableContainer)obj);
            if (obj == null)
                return false;

            // An exact type match is used, so boxed types outside the ten kinds (for example long
            // or double) fall through and return false.
            Type t = obj.GetType();

            if (t == typeof(bool))
                return Equal(this, (bool)obj);
            else if (t == typeof(Bounds))
                return Equal(this, (Bounds)obj);
            else if (t == typeof(Color))
                return Equal(this, (Color)obj);
            else if (t == typeof(float))
                return Equal(this, (float)obj);
            else if (t == typeof(int))
                return Equal(this, (int)obj);
            else if (t == typeof(Rect))
                return Equal(this, (Rect)obj);
            else if (t == typeof(string))
                return Equal(this, (string)obj);
            else if (t == typeof(Vector2))
                return Equal(this, (Vector2)obj);
            else if (t == typeof(Vector3))
                return Equal(this, (Vector3)obj);
            else if (t == typeof(Vector4))
                return Equal(this, (Vector4)obj);

            return false;
        }
        /// <summary>
        /// Used by == and !=. It compares values, not references, and crosses kinds where the typed
        /// overloads allow it.
        /// </summary>
        public static bool Equal(VariableContainer a, VariableContainer b)
        {
            // The casts to object keep this null test from calling the overloaded == again, which
            // would re-enter Equal without end. Two nulls are equal; one null is not.
            if ((object)a == null || (object)b == null)
                return (object)a == (object)b;
            // Dispatches on b's kind and lets the typed overload switch on a's kind. For example,
            // a Float 3.0 and an Integer 3 take the int path, where 3.0f == 3 holds, so they
            // compare equal.
            switch(b.type)
            {
                case VariableType.Boolean: return Equal(a, (bool)b.Value);
                case VariableType.Bounds: return Equal(a, (Bounds)b.Value);
                case VariableType.Color: return Equal(a, (Color)b.Value);
                case VariableType.Float: return Equal(a, (float)b.Value);
                case VariableType.Integer: return Equal(a, (int)b.Value);
                case VariableType.Rect: return Equal(a, (Rect)b.Value);
                case VariableType.String: return Equal(a, (string)b.Value);
                case VariableType.Vector2: return Equal(a, (Vector2)b.Value);
                case VariableType.Vector3: return Equal(a, (Vector3)b.Value);
                case VariableType.Vector4: return Equal(a, (Vector4)b.Value);
                default: return false;
            }
        }
        /// <summary>
        /// Treats numbers as truth values: any non-zero Float or Integer counts as true. Every
        /// other kind is never equal to a bool.
        /// </summary>
        public static bool Equal(VariableContainer a, bool b)
        {
            switch(a.type)
            {
                case VariableType.Boolean: return (bool)a.Value == b;
                // For example, a Float holding 2.5 equals true, because 2.5 != 0 is true.
                case VariableType.Float: return ((float)a.Value != 0) == b;
                case VariableType.Integer: return ((int)a.Value != 0) == b;
                default: return false;
            }
        }
        /// <summary>
        /// Bounds only equal Bounds, compared with Unity's Bounds equality.
        /// </summary>
        public static bool Equal(VariableContainer a, Bounds b)
        {
            switch(a.type)
            {
                case VariableType.Bounds: return (Bounds)a.Value == b;
                default: return false;
            }
        }
        /// <summary>
        /// Color and Vector4 interconvert component by component (r,g,b,a with x,y,z,w), so a
        /// Vector4 container can equal a Color.
        /// </summary>
        public static bool Equal(VariableContainer a, Color b)
        {
            switch (a.type)
            {
                case VariableType.Color: return (Color)a.Value == b;
                // The stored Vector4 is converted to a Color before the comparison.
                case VariableType.Vector4: return (Color)(Vector4)a.Value == b;
                default: return false;
            }
        }
        /// <summary>
        /// Booleans map to numbers: true matches any non-zero b and false matches only zero.
        /// Integer values are widened to float for the comparison.
        /// </summary>
        public static bool Equal(VariableContainer a, float b)
        {
            switch (a.type)
            {
                case VariableType.Boolean: return ((bool)a.Value == ! (b == 0));
                case VariableType.Float: return (float)a.Value == b;
                // For example, Integer 3 equals 3.0f but not 3.5f.
                case VariableType.Integer: return (int)a.Value == b;
                default: return false;
            }
        }
        /// <summary>
        /// Mirrors the float overload. Here b is widened to float when a is a Float, so Float 3.0
        /// equals 3.
        /// </summary>
        public static bool Equal(VariableContainer a, int b)
        {
            switch (a.type)
            {
                case VariableType.Boolean: return ((bool)a.Value == !(b == 0));
                // The int is converted to float before the comparison.
                case VariableType.Float: return (float)a.Value == b;
                case VariableType.Integer: return (int)a.Value == b;
                default: return false;
            }
        }
        /// <summary>
        /// Rect only equals Rect, using Unity's Rect equality.
        /// </summary>
        public static bool Equal(VariableContainer a, Rect b)
        {
            switch (a.type)
            {
                case VariableType.Rect: return (Rect)a.Value == b;
                default: return false;
            }
        }
        /// <summary>
        /// String only equals string. C# == on strings compares contents, and two null strings
        /// compare equal.
        /// </summary>
        public static bool Equal(VariableContainer a, string b)
        {
            switch (a.type)
            {
                case VariableType.String: return (string)a.Value == b;
                default: return false;
            }
        }
        /// <summary>
        /// Vectors are equal only to the same vector kind, using Unity's vector equality.
        /// </summary>
        public static bool Equal(VariableContainer a, Vector2 b)
        {
            switch (a.type)
            {
                // A Vector2 container never equals a Vector3 or Vector4, even when the extra
                // components are zero.
                case VariableType.Vector2: return (Vector2)a.Value == b;
                default: return false;
            }
        }
        /// <summary>
        /// Only a Vector3 container can match; every other kind returns false.
        /// </summary>
        public static bool Equal(VariableContainer a, Vector3 b)
        {
            switch (a.type)
            {
                case VariableType.Vector3: return (Vector3)a.Value == b;
                default: return false;
            }
        }
        /// <summary>
        /// Mirrors the Color overload: a Color container is widened to Vector4 before the
        /// comparison.
        /// </summary>
        public static bool Equal(VariableContainer a, Vector4 b)
        {
            switch (a.type)
            {
                case VariableType.Color: return (Vector4)(Color)a.Value == b;
                case VariableType.Vector4: return (Vector4)a.Value == b;
                default: return false;
            }
        }
        #endregion

        #region Bigger
        /// <summary>
        /// Drives &gt;, &gt;=, &lt;, &lt;= and Compare. It dispatches on b's kind like Equal does,
        /// but it has no null check, so both containers must be non-null. Each typed overload
        /// orders only a few kinds and returns false otherwise.
        /// </summary>
        public static bool Bigger(VariableContainer a, VariableContainer b)
        {
            switch (b.type)
            {
                default: return false;
                case VariableType.Boolean: return Bigger(a, (bool)b.Value);
                case VariableType.Bounds: return Bigger(a, (Bounds)b.Value);
                case VariableType.Color: return Bigger(a, (Color)b.Value);
                case VariableType.Float: return Bigger(a, (float)b.Value);
                case VariableType.Integer: return Bigger(a, (int)b.Value);
                case VariableType.Rect: return Bigger(a, (Rect)b.Value);
                case VariableType.String: return Bigger(a, (string)b.Value);
                case VariableType.Vector2: return Bigger(a, (Vector2)b.Value);
                case VariableType.Vector3: return Bigger(a, (Vector3)b.Value);
                case VariableType.Vector4: return Bigger(a, (Vector4)b.Value);
            }
        }
        /// <summary>
        /// Orders bools as numbers 0 and 1, so only true is bigger than false.
        /// </summary>
        public static bool Bigger(VariableContainer a, bool b)
        {
            switch (a.type)
            {
                default: return false;
                // Gives true only for a == true and b == false.
                case VariableType.Boolean: return (bool)a.Value && !b;
                // For example, Float 0.5 is not bigger than true (0.5 > 1 fails), but Float 1.5
                // is.
                case VariableType.Float: return (float)a.Value > (b ? 1 : 0);
                case VariableType.Integer: return (int)a.Value > (b ? 1 : 0);                    
            }
        }
        public static bool Bigger(VariableContainer a, Bounds b)
        {
            switch (a.type)
            {
                default: return false;
                // Bounds are ordered by volume from their size. A 2x3x4 box (volume 24) is bigger
                // than a 1x1x1 box, whatever their centers are.
                case VariableType.Bounds: Bounds c = (Bounds)a.Value; return c.size.x * c.size.y * c.size.z > b.size.x * b.size.y * b.size.z;
            }
        }
        /// <summary>
        /// No ordering is defined for colors, so a Color on the right never makes Bigger true.
        /// </summary>
        public static bool Bigger(VariableContainer a, Color b)
        {
            return false;
        }
        public static bool Bigger(VariableContainer a, float b)
        {
            switch(a.type)
            {
                default: return false;
                // A Boolean container is bigger only when it is true and b is zero.
                case VariableType.Boolean: return (bool)a.Value && b == 0;
                case VariableType.Float: return (float)a.Value > b;
                case VariableType.Integer: return (int)a.Value > b;
            }
        }
        /// <summary>
        /// Same rules as the float overload. The int is widened to float when a is a Float.
        /// </summary>
        public static bool Bigger(VariableContainer a, int b)
        {
            switch (a.type)
            {
                default: return false;
                case VariableType.Boolean: return (bool)a.Value && b == 0;
                case VariableType.Float: return (float)a.Value > b;
                case VariableType.Integer: return (int)a.Value > b;
            }
        }
        public static bool Bigger(VariableContainer a, Rect b)
        {
            switch (a.type)
            {
                default: return false;
                // Rects are ordered by area. A 2x5 rect (area 10) is bigger than a 3x3 rect (area
                // 9).
                case VariableType.Rect: Rect c = (Rect)a.Value; return c.height * c.width > b.height * b.width;
            }
        }
        public static bool Bigger(VariableContainer a, string b)
        {
            switch (a.type)
            {
                default: return false;
                // Strings are ordered by length, not alphabetically: "abc" is bigger than "zz".
                case VariableType.String: string c = (string)a.Value; return c.Length > b.Length;
            }
        }
        public static bool Bigger(VariableContainer a, Vector2 b)
        {
            switch (a.type)
            {
                default: return false;
                // Vectors are ordered by length. (3,4), with magnitude 5, is bigger than (4,0),
                // with magnitude 4.
                case VariableType.Vector2: Vector2 c = (Vector2)a.Value; return c.magnitude > b.magnitude;
            }
        }
        public static bool Bigger(VariableContainer a, Vector3 b)
        {
            switch (a.type)
            {
                default: return false;
                // Only a Vector3 container is compared here; a Vector2 or Vector4 on the left
                // returns false.
                case VariableType.Vector3: Vector3 c = (Vector3)a.Value; return c.magnitude > b.magnitude;
            }
        }
        public static bool Bigger(VariableContainer a, Vector4 b)
        {
            switch (a.type)
            {
                default: return false;
                case VariableType.Vector4: Vector4 c = (Vector4)a.Value; return c.magnitude > b.magnitude;
            }
        }
        #endregion

        #region Addition
        /// <summary>
        /// Dispatches on b's kind to the typed Add overloads. An unhandled kind of b returns a
        /// itself rather than a copy.
        /// </summary>
        public static VariableContainer Add(VariableContainer a, VariableContainer b)
        {
            switch (b.type)
            {
                default: return a;
                case VariableType.Boolean: return Add(a, (bool)b.Value);
                case VariableType.Bounds: return Add(a, (Bounds)b.Value);
                case VariableType.Color: return Add(a, (Color)b.Value);
                case VariableType.Float: return Add(a, (float)b.Value);
                case VariableType.Integer: return Add(a, (int)b.Value);
                case VariableType.Rect: return Add(a, (Rect)b.Value);
                case VariableType.String: return Add(a, (string)b.Value);
                case VariableType.Vector2: return Add(a, (Vector2)b.Value);
                case VariableType.Vector3: return Add(a, (Vector3)b.Value);
                case VariableType.Vector4: return Add(a, (Vector4)b.Value);
            }
        }
        /// <summary>
        /// Each typed Add builds a new container with a's kind and fills it, so a is never
        /// modified. Kinds with no rule for the operand copy a's value unchanged.
        /// </summary>
        public static VariableContainer Add(VariableContainer a, bool b)
        {
            // The result keeps a's kind, so the setter's type check accepts only values of that
            // kind.
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                // Copies a's current value, so an unsupported pairing yields an equal but separate
                // container.
                default: c.Value = a.Value; break;
                case VariableType.Boolean: c.Value = (bool)a.Value || b; break;
                case VariableType.Float: c.Value = (float)a.Value + (b ? 1 : 0); break;
                case VariableType.Integer: c.Value = (int)a.Value + (b ? 1 : 0); break;
                // A string gets the operand's text appended; a bool appends "True" or "False".
                case VariableType.String: c.Value = ((string)a.Value) + b.ToString(); break;
            }

            return c;
        }
        public static VariableContainer Add(VariableContainer a, Bounds b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.String: c.Value = ((string)a.Value) + b.ToString(); break;
            }
            return c;
        }
        public static VariableContainer Add(VariableContainer a, Color b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                // Color and Vector4 add component-wise, alpha included.
                case VariableType.Color:  c.Value = ((Color)a.Value)+b; break;
                case VariableType.Vector4: c.Value = ((Vector4)a.Value) + (Vector4)b; break;
                case VariableType.String: c.Value = ((string)a.Value) + b.ToString(); break;
            }
            return c;
        }
        public static VariableContainer Add(VariableContainer a, float b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                // Adding to a Boolean acts as a logical OR with "b is non-zero".
                case VariableType.Boolean: c.Value = (bool)a.Value || ! (b == 0); break;
                case VariableType.Float: c.Value = (float)a.Value + b; break;
                // The sum is computed in float and truncated toward zero: 5 + 1.7 = 6.7 becomes 6.
                case VariableType.Integer: c.Value = (int)((int)a.Value + b); break;
                case VariableType.String: c.Value = ((string)a.Value) + b.ToString(); break;
            }
            return c;
        }
        public static VariableContainer Add(VariableContainer a, int b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.Boolean: c.Value = (bool)a.Value || b != 0; break;
                case VariableType.Float: c.Value = (float)a.Value + b; break;
                case VariableType.Integer: c.Value = (int)a.Value + b; break;
                case VariableType.String: c.Value = ((string)a.Value) + b.ToString(); break;
            }
            return c;
        }
        public static VariableContainer Add(VariableContainer a, Rect b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.String: c.Value = ((string)a.Value) + b.ToString(); break;
            }
            return c;
        }
        /// <summary>
        /// Only a String container changes. C# concatenation treats a null b as empty text.
        /// </summary>
        public static VariableContainer Add(VariableContainer a, string b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.String: c.Value = ((string)a.Value) + b; break;
            }
            return c;
        }
        public static VariableContainer Add(VariableContainer a, Vector2 b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                // Vectors add only to the same vector kind; for example, a Vector3 container plus
                // a Vector2 keeps its value.
                case VariableType.Vector2: c.Value = ((Vector2)a.Value) + b; break;
                case VariableType.String: c.Value = ((string)a.Value) + b.ToString(); break;
            }
            return c;
        }
        public static VariableContainer Add(VariableContainer a, Vector3 b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.Vector3: c.Value = ((Vector3)a.Value) + b; break;
                case VariableType.String: c.Value = ((string)a.Value) + b.ToString(); break;
            }
            return c;
        }
        public static VariableContainer Add(VariableContainer a, Vector4 b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.Color: c.Value = ((Color)a.Value) + (Color)b; break;
                case VariableType.Vector4: c.Value = ((Vector4)a.Value) + b; break;
                case VariableType.String: c.Value = ((string)a.Value) + b.ToString(); break;
            }
            return c;
        }
        #endregion

        #region Substraction
        /// <summary>
        /// Same dispatch as Add. An unhandled kind of b returns a itself.
        /// </summary>
        public static VariableContainer Substract(VariableContainer a, VariableContainer b)
        {
            switch (b.type)
            {
                default: return a;
                case VariableType.Boolean: return Substract(a, (bool)b.Value);
                case VariableType.Bounds: return Substract(a, (Bounds)b.Value);
                case VariableType.Color: return Substract(a, (Color)b.Value);
                case VariableType.Float: return Substract(a, (float)b.Value);
                case VariableType.Integer: return Substract(a, (int)b.Value);
                case VariableType.Rect: return Substract(a, (Rect)b.Value);
                case VariableType.String: return Substract(a, (string)b.Value);
                case VariableType.Vector2: return Substract(a, (Vector2)b.Value);
                case VariableType.Vector3: return Substract(a, (Vector3)b.Value);
                case VariableType.Vector4: return Substract(a, (Vector4)b.Value);
            }
        }
        /// <summary>
        /// Treats b as 1 or 0 for numbers and as a mask for booleans. Strings and other kinds are
        /// copied unchanged.
        /// </summary>
        public static VariableContainer Substract(VariableContainer a, bool b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                // Clears a Boolean when b is true: true minus true gives false.
                case VariableType.Boolean: c.Value = (bool)a.Value && !b; break;
                case VariableType.Float: c.Value = (float)a.Value - (b ? 1 : 0); break;
                case VariableType.Integer: c.Value = (int)a.Value - (b ? 1 : 0); break;
            }

            return c;
        }
        /// <summary>
        /// No subtraction rule exists for Bounds, so a itself is returned.
        /// </summary>
        public static VariableContainer Substract(VariableContainer a, Bounds b)
        {
            return a;
        }
        public static VariableContainer Substract(VariableContainer a, Color b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.Color: c.Value = ((Color)a.Value) - b; break;
                case VariableType.Vector4: c.Value = ((Vector4)a.Value) - (Vector4)b; break;
            }
            return c;
        }
        public static VariableContainer Substract(VariableContainer a, float b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                // A Boolean container stays true only when b is zero.
                case VariableType.Boolean: c.Value = (bool)a.Value && b == 0; break;
                case VariableType.Float: c.Value = (float)a.Value - b; break;
                // The result is computed in float and truncated toward zero: 5 - 1.5 = 3.5 becomes
                // 3.
                case VariableType.Integer: c.Value = (int)((int)a.Value - b); break;
            }
            return c;
        }
        public static VariableContainer Substract(VariableContainer a, int b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.Boolean: c.Value = (bool)a.Value && b == 0; break;
                case VariableType.Float: c.Value = (float)a.Value - b; break;
                case VariableType.Integer: c.Value = (int)a.Value - b; break;
            }
            return c;
        }
        public static VariableContainer Substract(VariableContainer a, Rect b)
        {
            return a;
        }
        public static VariableContainer Substract(VariableContainer a, string b)
        {
            return a;
        }
        /// <summary>
        /// A Vector3 container can also subtract a Vector2, which Unity widens with z = 0. For
        /// example, (1,2,3) - (1,1) gives (0,1,3).
        /// </summary>
        public static VariableContainer Substract(VariableContainer a, Vector2 b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.Vector2: c.Value = ((Vector2)a.Value) - b; break;
                // The implicit Vector2-to-Vector3 conversion keeps a's z component as it is.
                case VariableType.Vector3: c.Value = ((Vector3)a.Value) - (Vector3)b; break;
            }
            return c;
        }
        public static VariableContainer Substract(VariableContainer a, Vector3 b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                // The explicit cast drops b's z, so only x and y are subtracted from a Vector2
                // container.
                case VariableType.Vector2: c.Value = ((Vector2)a.Value) - (Vector2)b; break;
                case VariableType.Vector3: c.Value = ((Vector3)a.Value) - b; break;
            }
            return c;
        }
        public static VariableContainer Substract(VariableContainer a, Vector4 b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                // Color and Vector4 convert into each other, so either container subtracts the
                // four components.
                case VariableType.Color: c.Value = ((Color)a.Value) - (Color)b; break;
                case VariableType.Vector4: c.Value = ((Vector4)a.Value) - b; break;
            }
            return c;
        }
        #endregion

        #region Multiply
        /// <summary>
        /// Same dispatch as Add. Unlike the other families, the vector overloads below give the
        /// result the vector kind instead of a's kind.
        /// </summary>
        public static VariableContainer Multiply(VariableContainer a, VariableContainer b)
        {
            switch (b.type)
            {
                default: return a;
                case VariableType.Boolean: return Multiply(a, (bool)b.Value);
                case VariableType.Bounds: return Multiply(a, (Bounds)b.Value);
                case VariableType.Color: return Multiply(a, (Color)b.Value);
                case VariableType.Float: return Multiply(a, (float)b.Value);
                case VariableType.Integer: return Multiply(a, (int)b.Value);
                case VariableType.Rect: return Multiply(a, (Rect)b.Value);
                case VariableType.String: return Multiply(a, (string)b.Value);
                case VariableType.Vector2: return Multiply(a, (Vector2)b.Value);
                case VariableType.Vector3: return Multiply(a, (Vector3)b.Value);
                case VariableType.Vector4: return Multiply(a, (Vector4)b.Value);
            }
        }
        /// <summary>
        /// Multiplying by a bool keeps or zeroes the value: Float 4.5 times false is 0, and a
        /// Boolean acts as a logical AND.
        /// </summary>
        public static VariableContainer Multiply(VariableContainer a, bool b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.Boolean: c.Value = (bool)a.Value && b; break;
                // b becomes 1 or 0, so the float is kept as it is or reset to 0.
                case VariableType.Float: c.Value = (float)a.Value * (b ? 1 : 0); break;
                case VariableType.Integer: c.Value = (int)a.Value * (b ? 1 : 0); break;
            }

            return c;
        }
        /// <summary>
        /// Bounds have no multiply rule, so a itself is returned.
        /// </summary>
        public static VariableContainer Multiply(VariableContainer a, Bounds b)
        {
            return a;
        }
        public static VariableContainer Multiply(VariableContainer a, Color b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                // Colors multiply component by component, alpha included.
                case VariableType.Color: c.Value = ((Color)a.Value) * b; break;
            }
            return c;
        }
        public static VariableContainer Multiply(VariableContainer a, float b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.Boolean: c.Value = (bool)a.Value && !(b == 0); break;
                // A Color scales all four components, alpha included, by b.
                case VariableType.Color: c.Value = (Color)a.Value * b; break;
                case VariableType.Float: c.Value = (float)a.Value * b; break;
                // The product is computed in float and truncated toward zero: 3 * 1.5 = 4.5
                // becomes 4.
                case VariableType.Integer: c.Value = (int)((int)a.Value * b); break;
                case VariableType.Vector2: c.Value = ((Vector2)a.Value) * b; break;
                case VariableType.Vector3: c.Value = ((Vector3)a.Value) * b; break;
                case VariableType.Vector4: c.Value = ((Vector4)a.Value) * b; break;
            }
            return c;
        }
        public static VariableContainer Multiply(VariableContainer a, int b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.Boolean: c.Value = (bool)a.Value && b != 0; break;
                case VariableType.Float: c.Value = (float)a.Value * b; break;
                case VariableType.Integer: c.Value = (int)a.Value * b; break;
                case VariableType.Vector2: c.Value = ((Vector2)a.Value) * b; break;
                case VariableType.Vector3: c.Value = ((Vector3)a.Value) * b; break;
                case VariableType.Vector4: c.Value = ((Vector4)a.Value) * b; break;
            }
            return c;
        }
        public static VariableContainer Multiply(VariableContainer a, Rect b)
        {
            return a;
        }
        public static VariableContainer Multiply(VariableContainer a, string b)
        {
            return a;
        }
        /// <summary>
        /// Scales b by a numeric a. For example, Integer 2 times (1,3) gives a Vector2 container
        /// holding (2,6).
        /// </summary>
        public static VariableContainer Multiply(VariableContainer a, Vector2 b)
        {
            VariableContainer c = new VariableContainer();
            // The result always has kind Vector2, whatever a holds.
            c.type = VariableType.Vector2;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                // Float and Integer scale the vector. For other kinds, the default branch copies
                // a's value only if it is itself a Vector2; otherwise the setter rejects it and
                // the result holds the zero vector.
                case VariableType.Float: c.Value = (float)a.Value * b; break;
                case VariableType.Integer: c.Value = (int)a.Value * b; break;
            }
            return c;
        }
        /// <summary>
        /// Vector3 counterpart of the Vector2 overload: the result is always Vector3, scaled by a's
        /// number when a is Float or Integer.
        /// </summary>
        public static VariableContainer Multiply(VariableContainer a, Vector3 b)
        {
            VariableContainer c = new VariableContainer();
            c.type = VariableType.Vector3;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.Float: c.Value = (float)a.Value * b; break;
                case VariableType.Integer: c.Value = (int)a.Value * b; break;
            }
            return c;
        }
        /// <summary>
        /// Vector4 counterpart: the result is always Vector4, scaled by a's number when a is Float
        /// or Integer.
        /// </summary>
        public static VariableContainer Multiply(VariableContainer a, Vector4 b)
        {
            VariableContainer c = new VariableContainer();
            c.type = VariableType.Vector4;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.Float: c.Value = (float)a.Value * b; break;
                case VariableType.Integer: c.Value = (int)a.Value * b; break;
            }
            return c;
        }
        #endregion

        #region Divide
        /// <summary>
        /// Same dispatch as Add. Only bool, float and int divisors have rules; every other divisor
        /// kind returns a itself.
        /// </summary>
        public static VariableContainer Divide(VariableContainer a, VariableContainer b)
        {
            switch (b.type)
            {
                default: return a;
                case VariableType.Boolean: return Divide(a, (bool)b.Value);
                case VariableType.Bounds: return Divide(a, (Bounds)b.Value);
                case VariableType.Color: return Divide(a, (Color)b.Value);
                case VariableType.Float: return Divide(a, (float)b.Value);
                case VariableType.Integer: return Divide(a, (int)b.Value);
                case VariableType.Rect: return Divide(a, (Rect)b.Value);
                case VariableType.String: return Divide(a, (string)b.Value);
                case VariableType.Vector2: return Divide(a, (Vector2)b.Value);
                case VariableType.Vector3: return Divide(a, (Vector3)b.Value);
                case VariableType.Vector4: return Divide(a, (Vector4)b.Value);
            }
        }
        /// <summary>
        /// Only a Boolean container changes: the result is true when a is true or b is false.
        /// </summary>
        public static VariableContainer Divide(VariableContainer a, bool b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.Boolean: c.Value = (bool)a.Value || !b; break;
            }
            return c;
        }
        /// <summary>
        /// Bounds, Color, Rect, string and vector divisors all return a itself.
        /// </summary>
        public static VariableContainer Divide(VariableContainer a, Bounds b)
        {
            return a;
        }
        public static VariableContainer Divide(VariableContainer a, Color b)
        {
            return a;
        }
        public static VariableContainer Divide(VariableContainer a, float b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.Color: c.Value = (Color)a.Value / b; break;
                case VariableType.Float: c.Value = (float)a.Value / b; break;
                // The quotient is computed in float and truncated toward zero: 7 / 2.0f = 3.5
                // becomes 3, and -7 / 2.0f becomes -3.
                case VariableType.Integer: c.Value = (int)((int)a.Value / b); break;
                case VariableType.Vector2: c.Value = ((Vector2)a.Value) / b; break;
                case VariableType.Vector3: c.Value = ((Vector3)a.Value) / b; break;
                case VariableType.Vector4: c.Value = ((Vector4)a.Value) / b; break;
            }
            return c;
        }
        /// <summary>
        /// Mirrors the float overload. A Float, Color or vector divided by int 0 follows IEEE float
        /// division, while Integer / 0 throws DivideByZeroException.
        /// </summary>
        public static VariableContainer Divide(VariableContainer a, int b)
        {
            VariableContainer c = new VariableContainer();
            c.type = a.type;

            switch (a.type)
            {
                default: c.Value = a.Value; break;
                case VariableType.Color: c.Value = (Color)a.Value / b; break;
                case VariableType.Float: c.Value = (float)a.Value / b; break;
                // This is integer division, truncated toward zero: 7 / 2 is 3 and -7 / 2 is -3.
                case VariableType.Integer: c.Value = (int)a.Value / b; break;
                case VariableType.Vector2: c.Value = ((Vector2)a.Value) / b; break;
                case VariableType.Vector3: c.Value = ((Vector3)a.Value) / b; break;
                case VariableType.Vector4: c.Value = ((Vector4)a.Value) / b; break;
            }
            return c;
        }
        public static VariableContainer Divide(VariableContainer a, Rect b)
        {
            return a;
        }
        public static VariableContainer Divide(VariableContainer a, string b)
        {
            return a;
        }
        /// <summary>
        /// Vector divisors have no rule, so a itself is returned.
        /// </summary>
        public static VariableContainer Divide(VariableContainer a, Vector2 b)
        {
            return a;
        }
        public static VariableContainer Divide(VariableContainer a, Vector3 b)
        {
            return a;
        }
        public static VariableContainer Divide(VariableContainer a, Vector4 b)
        {
            return a;
        }
        #endregion

        /// <summary>
        /// Returns the type of which you can set the Value Property.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Type RealType(VariableType type)
        {
            // The returned type is exactly what the Value setter accepts for that kind, so callers
            // can check or convert input before assigning. An unhandled kind returns null.
            switch (type)
            {
                default: return null;
                case VariableType.Boolean: return typeof(bool);
                case VariableType.Bounds: return typeof(Bounds);
                case VariableType.Color: return typeof(Color);
                case VariableType.Float: return typeof(float);
                case VariableType.Integer: return typeof(int);
                case VariableType.Rect: return typeof(Rect);
                case VariableType.String: return typeof(string);
                case VariableType.Vector2: return typeof(Vector2);
                case VariableType.Vector3: return typeof(Vector3);
                case VariableType.Vector4: return typeof(Vector4);
            }
        }

        #region operators
        /// <summary>
        /// The arithmetic operators are thin wrappers over the static families. They never change
        /// either operand, though they may return a itself where an overload does.
        /// </summary>
        public static VariableContainer operator *(VariableContainer a, VariableContainer b)
        {
            return Multiply(a, b);
        }
        public static VariableContainer operator /(VariableContainer a, VariableContainer b)
        {
            return Divide(a, b);
        }
        public static VariableContainer operator +(VariableContainer a, VariableContainer b)
        {
            return Add(a, b);
        }
        public static VariableContainer operator -(VariableContainer a, VariableContainer b)
        {
            return Substract(a, b);
        }
        /// <summary>
        /// Both equality operators go through Equal, so two separate containers with equal values
        /// compare equal, and two nulls compare equal.
        /// </summary>
        public static bool operator !=(VariableContainer a, VariableContainer b)
        {
            return !Equal(a, b);
        }
        public static bool operator ==(VariableContainer a, VariableContainer b)
        {
            return Equal(a, b);
        }
        public static bool operator >(VariableContainer a, VariableContainer b)
        {
            return Bigger(a, b);
        }
        /// <summary>
        /// a &lt; b holds when a is neither Bigger than b nor Equal to it. For example, Integer 2
        /// &lt; Integer 5 holds because 2 &gt; 5 and 2 == 5 both fail.
        /// </summary>
        public static bool operator <(VariableContainer a, VariableContainer b)
        {
            return !Bigger(a, b) && !Equal(a, b);                
        }
        /// <summary>
        /// Holds when either Bigger or Equal holds. For example, Float 3.0 &gt;= Integer 3 is true
        /// through Equal.
        /// </summary>
        public static bool operator >=(VariableContainer a, VariableContainer b)
        {
            return Bigger(a, b) || Equal(a, b);
        }
        /// <summary>
        /// Holds whenever Bigger fails. For example, Integer 5 &lt;= Integer 5 is true because 5
        /// &gt; 5 fails.
        /// </summary>
        public static bool operator <=(VariableContainer a, VariableContainer b)
        {
            return !Bigger(a, b) || Equal(a, b);
        }
        #endregion
    }
}
