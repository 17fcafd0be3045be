/*
 * Holds a WPF color as four byte fields for serialization, while the cached Color field is
 * excluded from it; the Color getter rebuilds that struct from the bytes on each read.
 */
namespace General
{
    using System;
    using System.Windows.Media;

    [Serializable]
    public class SerializableColor : NotificationObject
    {
        private byte r;
        private byte g;
        private byte b;
        private byte a;
        [NonSerialized]
        private Color color = new Color();

        public SerializableColor()
        {
            color = new Color();
        }

        public SerializableColor(Color color)
        {
            this.R = color.R;
            this.G = color.G;
            this.B = color.B;
            this.A = color.A;
            this.color = color;
        }

        public byte R
        {
            get { return r; }
            // Setting a single channel raises no change notification; call RaiseEvent afterward so
            // bound listeners re-read Color.
            set { r = value; }
        }

        public byte G
        {
            get { return g; }
            set { g = value; }
        }

        public byte B
        {
            get { return b; }
            set { b = value; }
        }

        public byte A
        {
            get { return a; }
            set { a = value; }
        }

        public Color Color
        {
            get
            {
                // Copying the bytes in first keeps the result right after deserialization, when
                // the excluded field holds only its default value.
                color.R = this.R;
                color.G = this.G;
                color.B = this.B;
                color.A = this.A;
                return color;
            }
            set
            {
                // Only the setter of the whole Color raises a notification, and only for Color,
                // not for the individual channel properties.
                color = value;
                this.R = color.R;
                this.G = color.G;
                this.B = color.B;
                this.A = color.A;
                this.OnPropertyChanged("Color");
            }
        }

        public void RaiseEvent()
        {
            this.OnPropertyChanged("Color");
        }
    }
}
