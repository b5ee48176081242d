/*
 * Holds the viewer's display settings (byte count, signedness, byte order, number system and
 * bit-position visibility) as properties that a property grid can show and edit. Each enum-typed
 * setter stores the value and then raises its own change event with the new value, so listeners
 * can react. The setters don't check for an unchanged value, so even those assignments raise the
 * event. The nested converter turns enum members into their Description text and back, so the grid
 * shows and accepts that text instead of member names.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace MMBinaryViewer
{
    /// <summary>
    /// Exposes only the four enum settings; PosViewVisible is not part of this contract.
    /// </summary>
    public interface IUserProperties
    {
        ByteCount ByteCount { get; set; }
        Sign Signed { get; set; }
        Endian Endian { get; set; }
        NumSys NumericSystem { get; set; }
    }

    /// <summary>
    /// Fields start at their enum defaults, so a new instance is one byte, signed, big-endian,
    /// decimal, with positions hidden.
    /// </summary>
    public class UserProperties : IUserProperties
    {
        //--------Properties------------------------------
        private ByteCount m_ByteCount;
        private Sign m_Signed;
        private Endian m_Endian;
        private NumSys m_Numericsystem;
        private bool m_posViewVisible;

       
        //--------Events-----------------------------
        public event EventHandler<ByteCountChangeEventArgs> onByteCountChanged;
        public event EventHandler<EndianChangeEventArgs> onEndianChanged;
        public event EventHandler<NumSysChangeEventArgs> onNumSysChanged;
        public event EventHandler<SignChangeEventArgs> onSignChanged;

        [Browsable(true),
         Description("отображаемое количество байт"),
         DisplayName("Байт"),
         TypeConverter(typeof(DescriptionConverter))
         ]
        public ByteCount ByteCount
        {
            // The field is assigned before the event fires, so handlers that read ByteCount back
            // see the new value.
            set 
            {
                m_ByteCount = value;
                onByteCountChanged?.Invoke(this, new ByteCountChangeEventArgs(m_ByteCount));
            }
            get { return m_ByteCount; }
        }
        
        [Browsable(true),
        Description("знаковое/беззнаковое"),
        DisplayName("Знак"),
        TypeConverter(typeof(DescriptionConverter))
        ]
        public Sign Signed
        {
            set 
            {
                m_Signed = value;
                onSignChanged?.Invoke(this, new SignChangeEventArgs(m_Signed));
            }
            get { return m_Signed; }
        }

        [Browsable(true),
        Description("порядок байт прямой/обратный"),
        DisplayName("Порядок байт"),
        TypeConverter(typeof(DescriptionConverter))
        ]
        public Endian Endian
        {
            set 
            { 
                m_Endian = value;
                onEndianChanged?.Invoke(this, new EndianChangeEventArgs(m_Endian));
            }
            get { return m_Endian; }
        }

        [Browsable(true),
        Description("Система исчисления 10/16/обе"),
        DisplayName("Система исчисления"),
        TypeConverter(typeof(DescriptionConverter))
        ]
        public NumSys NumericSystem
        {
            set 
            { 
                m_Numericsystem = value;
                onNumSysChanged?.Invoke(this, new NumSysChangeEventArgs(m_Numericsystem));
            }
            get { return m_Numericsystem; }
        }

        /// <summary>
        /// Has no converter and raises no event, so changing it notifies nobody.
        /// </summary>
        [Browsable(true),
        Description("отображать позицию битов"),
        DisplayName("позиция")
        ]
        public bool PosViewVisible
        {
            set { m_posViewVisible = value; }
            get { return m_posViewVisible; }
        }

        /// <summary>
        /// The type-descriptor machinery constructs this with the enum type, which is kept for the
        /// reflection lookups below.
        /// </summary>
        private class DescriptionConverter : EnumConverter
        {
            private Type type;

            public DescriptionConverter(Type type) : base(type)
            {
                this.type = type;
            }

            public override object ConvertTo
                (ITypeDescriptorContext cntx,
                 System.Globalization.CultureInfo cult,
                 object value, Type destType)
            {
                // Maps the value to its member name, then to that member's field, and reads its
                // DescriptionAttribute; for example Endian.Little gives the field Little and its
                // description text. The result is a string whatever destType asks for.
                DescriptionAttribute attr = (DescriptionAttribute)
                    Attribute.GetCustomAttribute
                    (type.GetField(Enum.GetName(type, value)),
                    typeof(DescriptionAttribute));

                return attr != null ? attr.Description : value.ToString();
            }

            public override object ConvertFrom
                (ITypeDescriptorContext cntx,
                 System.Globalization.CultureInfo cult,
                 object value)
            {
                // Every public field is scanned, and any field without a DescriptionAttribute is
                // skipped; the first field whose description equals the text is parsed by its
                // member name.
                foreach (System.Reflection.FieldInfo fi in type.GetFields())
                {
                    DescriptionAttribute attr = (DescriptionAttribute)
                        Attribute.
                        GetCustomAttribute(fi, typeof(DescriptionAttribute));

                    if ((attr != null) && ((string)value == attr.Description))
                        return Enum.Parse(type, fi.Name);
                }

                // When no description matches, the text is treated as a member name; Enum.Parse
                // throws if it is not one, and the cast throws if the value is not a string.
                return Enum.Parse(type, (string)value);
            }
        }
    }


    public enum Sign
    {
        [Description("знаковое")]
        Signed,      //0
        [Description("беззнаковое")]
        Unsigned       //1
    };

    /// <summary>
    /// Values are ordinals, not byte counts: four is 2, so code must map members to widths rather
    /// than use the number.
    /// </summary>
    public enum ByteCount
    {
        [Description("один")]
        one,       //0
        [Description("два")]
        two,       //1
        [Description("четыре")]
        four,       //2

    };

    public enum Endian
    {
        [Description("прямой")]
        Big,      //0
        [Description("обратный")]
        Little       //1

    };

    /// <summary>
    /// all is 2 and Binary is 3, so Binary sorts after the combined option.
    /// </summary>
    public enum NumSys
    {
        [Description("десятичная")]
        dec,        //0
        [Description("шестнадцатиричная")]
        hex,        //1
        [Description("обе")]
        all,        //2
        [Description("двоичная")]
        Binary      //3

    };

    public enum YesNo
    {
        [Description("да")]
        Yes,         //0
        [Description("нет")]
        No           //1
    };
}
