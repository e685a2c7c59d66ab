/*
 * Base class for visual objects: it holds position, size, rotation, fade, flip and overlay
 * settings, and XML serialization skips the [XmlIgnore] members. Hit testing in Contains goes
 * through GetBoundingPath, which builds a rotated rectangle and reuses it until Size or Angle
 * changes. Subclasses override the virtual getters to supply their type, type name and cursor.
 */
using BBLogLibraryCore;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;

namespace PelnoRo.Visual
{
    public class VOBase : ICloneable
    {
        public Point Origin;

        public Size Size;
        public Rect BoundingRect;
        public double Angle;

        public bool FreezeFrames;
        public double FadeIn;
        public double FadeOut;

        public bool FixedOverlay;

        public bool FlipVert;
        public bool FlipHoriz;

        public bool Watermark;

        /// <summary>
        /// Cache for GetBoundingPath. The geometry is valid only while Size and Angle still equal
        /// _LastSize and _LastAngle.
        /// </summary>
        [XmlIgnore]
        protected System.Windows.Media.Geometry _BoundingPathGeom;

        [XmlIgnore]
        protected Size _LastSize;

        [XmlIgnore]
        protected double _LastAngle;

        [XmlIgnore]
        public VisualObject Owner;


        /// <summary>
        /// parent vo.Id
        /// </summary>
        public int ParentVOId = -1;
        public double Opacity = 1;

        /// <summary>
        /// Builds a closed, filled rectangle from (0,0) to Size in local coordinates and freezes
        /// it. For example, a 200x100 size rotated by Angle degrees turns about the centre
        /// (100,50).
        /// </summary>
        protected virtual System.Windows.Media.Geometry GetBoundingPath()
        {
            if (_BoundingPathGeom != null && _LastSize == this.Size && _LastAngle == Angle)
            {
                return _BoundingPathGeom;
            }

            StreamGeometry geom = new StreamGeometry();
            using (StreamGeometryContext gc = geom.Open())
            {
                gc.BeginFigure(new Point(0, 0), true, true);
                gc.LineTo(new Point(Size.Width, 0), false, false);
                gc.LineTo(new Point(Size.Width, Size.Height), false, false);
                gc.LineTo(new Point(0, Size.Height), false, false);
            }

            geom.Transform = new RotateTransform(Angle, Size.Width / 2, Size.Height / 2);
            geom.Freeze();
            _BoundingPathGeom = geom;

            _LastSize = Size;
            _LastAngle = Angle;

            return _BoundingPathGeom;
        }

        public virtual bool Contains(Point pnt)
        {
            // Converts pnt into local coordinates first. With Origin (100,50), the point (110,60)
            // becomes (10,10) before the fill test.
            pnt.Offset(-this.Origin.X, -this.Origin.Y);
            return this.GetBoundingPath().FillContains(pnt);
        }

        public object Clone()
        {
            // Shallow copy, so the clone shares Owner and the cached frozen geometry with the
            // source.
            return this.MemberwiseClone();
        }

        public virtual Cursor GetCursor()
        {
            return Cursors.Hand;
        }

        public VOType VOType
        {
            get
            {
                return GetVOType();
            }
        }

        protected virtual VOType GetVOType()
        {
            return VOType.Undefined;
        }

        /// <summary>
        /// Only VOTextBox and VOSticker have a mapping; every other value returns null.
        /// </summary>
        public static Type GetTypeFromVOType(VOType voType)
        {
            switch (voType)
            {
                case VOType.VOTextBox:
                    return typeof(VOTextBox);
                case VOType.VOSticker:
                    return typeof(VOSticker);
            }

            return null;
        }

        public string TypeName
        {
            get
            {
                return GetTypeName();
            }
        }

        protected virtual string GetTypeName()
        {
            return "";
        }
    }
}
