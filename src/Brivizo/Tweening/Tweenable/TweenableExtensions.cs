/*
 * Adapters that let BaseTween<T> animate one property of a tweenable object. Each class keeps the
 * source it was built with and exposes that property through Value, which reads and writes the
 * source directly. It also supplies Lerp for the property's type: Vector3.Lerp, Vector2.Lerp,
 * HdrColor.Lerp, Calc.Lerp for doubles, or Calc.Lerp per axis or with a cast for SizeF and float.
 * An optional manager goes to the base constructor; ColorTween is the one class that adds state
 * beyond its source, a mode and a premultiplied flag that shape its interpolation.
 */
namespace Brivizo.Tweening.Tweenable
{
    public class Position3DTween : BaseTween<Vector3>
    {
        /// <summary>
        /// Set once in the constructor and never replaced; every read and write of Value goes
        /// through it.
        /// </summary>
        private ITweenablePosition3D source;

        public Position3DTween(ITweenablePosition3D source, ITweenManager manager = null) : base(manager)
        {
            this.source = source;
        }

        protected override Vector3 Lerp(Vector3 from, Vector3 to, double alpha)
        {
            return Vector3.Lerp(from, to, alpha);
        }

        /// <summary>
        /// Value has no cache, so each read returns the source's current Position, including
        /// changes made outside the tween.
        /// </summary>
        protected override Vector3 Value
        {
            get { return source.Position; }
            set { source.Position = value; }
        }
    }

    /// <summary>
    /// Bound to Scale rather than Position, so this and Position3DTween can run on one object
    /// without touching each other's property.
    /// </summary>
    public class Scale3DTween : BaseTween<Vector3>
    {
        private ITweenableScale3D source;

        public Scale3DTween(ITweenableScale3D source, ITweenManager manager = null) : base(manager)
        {
            this.source = source;
        }

        protected override Vector3 Lerp(Vector3 from, Vector3 to, double alpha)
        {
            return Vector3.Lerp(from, to, alpha);
        }

        protected override Vector3 Value
        {
            get { return source.Scale; }
            set { source.Scale = value; }
        }
    }


    /// <summary>
    /// Writes only ScaleZ of the source.
    /// </summary>
    public class ScaleZTween : BaseTween<double>
    {
        private ITweenableScaleXYZ source;

        public ScaleZTween(ITweenableScaleXYZ source, ITweenManager manager = null) : base(manager)
        {
            this.source = source;
        }

        protected override double Lerp(double from, double to, double alpha)
        {
            return Calc.Lerp(from, to, alpha);
        }

        protected override double Value
        {
            get { return source.ScaleZ; }
            set { source.ScaleZ = value; }
        }
    }

    /// <summary>
    /// Nothing here clamps the value; any range limit is left to the source's Opacity setter.
    /// </summary>
    public class OpacityTween : BaseTween<double>
    {
        private ITweenableOpacity source;

        public OpacityTween(ITweenableOpacity source, ITweenManager manager = null) : base(manager)
        {
            this.source = source;
        }

        protected override double Lerp(double from, double to, double alpha)
        {
            return Calc.Lerp(from, to, alpha);
        }

        protected override double Value
        {
            get { return source.Opacity; }
            set { source.Opacity = value; }
        }
    }

    /// <summary>
    /// Writes only Z of an ITweenableXYZ source.
    /// </summary>
    public class ZTween : BaseTween<double>
    {
        private ITweenableXYZ source;

        public ZTween(ITweenableXYZ source, ITweenManager manager = null) : base(manager)
        {
            this.source = source;
        }

        protected override double Lerp(double from, double to, double alpha)
        {
            return Calc.Lerp(from, to, alpha);
        }

        protected override double Value
        {
            get { return source.Z; }
            set { source.Z = value; }
        }
    }

    /// <summary>
    /// Besides Value and Lerp, carries the two settings passed on to HdrColor.Lerp on every step.
    /// </summary>
    public class ColorTween : BaseTween<HdrColor>, IBaseTween
    {
        private ITweenableColor source;
        /// <summary>
        /// Both hold their default values until the properties below are set; Lerp reads them on
        /// each call, so a change during playback applies from the next step.
        /// </summary>
        private ColorLerpMode mode;
        private bool premultiplied;

        public ColorTween(ITweenableColor source, ITweenManager manager = null) : base(manager)
        {
            this.source = source;
        }

        protected override HdrColor Lerp(HdrColor from, HdrColor to, double alpha)
        {
            return HdrColor.Lerp(from, to, alpha, mode, premultiplied);
        }

        protected override HdrColor Value
        {
            get { return source.Color; }
            set { source.Color = value; }
        }
            
        /// <summary>
        /// Only forwards to the base; with the explicit IBaseTween.ManagedBy below, calls made
        /// through the interface reach this same method.
        /// </summary>
        public override BaseTween<HdrColor> ManagedBy(ITweenManager manager)
        {
            return base.ManagedBy(manager);
        }

        IBaseTween IBaseTween.ManagedBy(ITweenManager manager)
        {
            return ManagedBy(manager);
        }

        public ColorLerpMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        public bool Premultiplied
        {
            get { return premultiplied; }
            set { premultiplied = value; }
        }
    }

    /// <summary>
    /// Width and Height are interpolated separately and combined into a new SizeF, so both change
    /// on the same step.
    /// </summary>
    public class SizeTween : BaseTween<SizeF>
    {
        private ITweenableSize source;

        public SizeTween(ITweenableSize source, ITweenManager manager = null) : base(manager)
        {
            this.source = source;
        }

        protected override SizeF Lerp(SizeF from, SizeF to, double alpha)
        {
            // Both axes use the same alpha, so Width and Height reach their targets together.
            return new SizeF(Calc.Lerp(from.Width, to.Width, alpha), Calc.Lerp(from.Height, to.Height, alpha));
        }

        protected override SizeF Value
        {
            get { return source.Size; }
            set { source.Size = value; }
        }
    }

    /// <summary>
    /// 2D scale through Vector2.Lerp, distinct from ScaleXTween and ScaleYTween, which each drive
    /// one axis of an ITweenableScaleXY.
    /// </summary>
    public class ScaleTween : BaseTween<Vector2>
    {
        private ITweenableScale source;

        public ScaleTween(ITweenableScale source, ITweenManager manager = null) : base(manager)
        {
            this.source = source;
        }

        protected override Vector2 Lerp(Vector2 from, Vector2 to, double alpha)
        {
            return Vector2.Lerp(from, to, alpha);
        }

        protected override Vector2 Value
        {
            get { return source.Scale; }
            set { source.Scale = value; }
        }
    }

    /// <summary>
    /// Moves the whole 2D position of an ITweenablePosition; XTween and YTween move single axes of
    /// an ITweenableXY instead.
    /// </summary>
    public class PositionTween : BaseTween<Vector2>
    {
        private ITweenablePosition source;

        public PositionTween(ITweenablePosition source, ITweenManager manager = null) : base(manager)
        {
            this.source = source;
        }

        protected override Vector2 Lerp(Vector2 from, Vector2 to, double alpha)
        {
            return Vector2.Lerp(from, to, alpha);
        }

        protected override Vector2 Value
        {
            get { return source.Position; }
            set { source.Position = value; }
        }
    }

    /// <summary>
    /// ScaleXTween and ScaleYTween share ITweenableScaleXY, and each writes only its own axis, so
    /// both can run on one source.
    /// </summary>
    public class ScaleXTween : BaseTween<double>
    {
        private ITweenableScaleXY source;

        public ScaleXTween(ITweenableScaleXY source, ITweenManager manager = null) : base(manager)
        {
            this.source = source;
        }

        protected override double Lerp(double from, double to, double alpha)
        {
            return Calc.Lerp(from, to, alpha);
        }

        protected override double Value
        {
            get { return source.ScaleX; }
            set { source.ScaleX = value; }
        }
    }

    public class ScaleYTween : BaseTween<double>
    {
        private ITweenableScaleXY source;

        public ScaleYTween(ITweenableScaleXY source, ITweenManager manager = null) : base(manager)
        {
            this.source = source;
        }

        protected override double Lerp(double from, double to, double alpha)
        {
            return Calc.Lerp(from, to, alpha);
        }

        protected override double Value
        {
            get { return source.ScaleY; }
            set { source.ScaleY = value; }
        }
    }

    /// <summary>
    /// Size is replaced as a whole, so the setter rebuilds it from the new width and the source's
    /// current Height.
    /// </summary>
    public class WidthTween : BaseTween<double>
    {
        private ITweenableSize source;

        public WidthTween(ITweenableSize source, ITweenManager manager = null) : base(manager)
        {
            this.source = source;
        }

        protected override double Lerp(double from, double to, double alpha)
        {
            return Calc.Lerp(from, to, alpha);
        }

        protected override double Value
        {
            get { return source.Size.Width; }
            // Height is read at the moment of writing, so a HeightTween on the same source keeps
            // its latest value: a size of 10×20 with the width set to 15 becomes 15×20.
            set { source.Size = new SizeF(value, source.Size.Height); }
        }
    }

    /// <summary>
    /// Mirror of WidthTween: rebuilds Size from the source's current Width and the new height.
    /// </summary>
    public class HeightTween : BaseTween<double>
    {
        private ITweenableSize source;

        public HeightTween(ITweenableSize source, ITweenManager manager = null) : base(manager)
        {
            this.source = source;
        }

        protected override double Lerp(double from, double to, double alpha)
        {
            return Calc.Lerp(from, to, alpha);
        }

        protected override double Value
        {
            get { return source.Size.Height; }
            set { source.Size = new SizeF(source.Size.Width, value); }
        }
    }

    /// <summary>
    /// Rotation is a float, so the result of Calc.Lerp is cast back to float.
    /// </summary>
    public class RotationTween : BaseTween<float>
    {
        private ITweenableRotation source;

        public RotationTween(ITweenableRotation source, ITweenManager manager = null) : base(manager)
        {
            this.source = source;
        }

        protected override float Lerp(float from, float to, double alpha)
        {
            return (float)Calc.Lerp(from, to, alpha);
        }

        protected override float Value
        {
            get { return source.Rotation; }
            set { source.Rotation = value; }
        }
    }

    /// <summary>
    /// Writes Y only; X on the same source is left to other code.
    /// </summary>
    public class YTween : BaseTween<double>
    {
        private ITweenableXY source;

        public YTween(ITweenableXY source, ITweenManager manager = null) : base(manager)
        {
            this.source = source;
        }

        protected override double Lerp(double from, double to, double alpha)
        {
            return Calc.Lerp(from, to, alpha);
        }

        protected override double Value
        {
            get { return source.Y; }
            set { source.Y = value; }
        }
    }

    /// <summary>
    /// Counterpart of YTween for the X of an ITweenableXY source.
    /// </summary>
    public class XTween : BaseTween<double>
    {
        private ITweenableXY source;

        public XTween(ITweenableXY source, ITweenManager manager = null) : base(manager)
        {
            this.source = source;
        }

        protected override double Lerp(double from, double to, double alpha)
        {
            return Calc.Lerp(from, to, alpha);
        }
        protected override double Value
        {
            get { return source.X; }
            set { source.X = value; }
        }
    }
}
