/*
 * Holds a rotation in quarter turns and applies it to the preview with RotateFlip; Turn steps that
 * rotation left or right and wraps it around. Its mode covers capturing as well, so a captured
 * frame is turned in the same way.
 */
using System.Drawing;
using Mars.quariVia.Core.Processing;

namespace Mars.quariVia.Core.Processors
{
    /// <summary>Turns the preview, and the captured picture, by the chosen quarter turns to the right.</summary>
    public class RotationProcessor<TImageInfo> : ProcessorBase<TImageInfo>
    {
        public RotationProcessor() : base( ProcessorMode.Preview | ProcessorMode.Capturing ) { }

        public Rotation Rotation { get; set; }

        internal void Turn( RotationDirection direction )
        {
            // A right step adds one quarter turn, and a left step adds three, which lands where
            // one turn to the left would; any other direction adds nothing.
            int steps = (int)Rotation + ( direction == RotationDirection.Right ? 1 : direction == RotationDirection.Left ? 3 : 0 );
            // Taking the remainder by Max + 1 wraps the count, so Max plus one right step returns
            // to 0.
            Rotation = (Rotation)( steps % ( (int)Rotation.Max + 1 ) );
        }

        public override void Process( ProcessorContext<TImageInfo> context )
        {
            // With no rotation the bitmap is left untouched.
            if ( Rotation == Rotation.None ) { return; }
            // Any value other than Rotate90 or Rotate180 is turned as Rotate270.
            context.Preview.RotateFlip( Rotation == Rotation.Rotate90 ? RotateFlipType.Rotate90FlipNone
                : Rotation == Rotation.Rotate180 ? RotateFlipType.Rotate180FlipNone : RotateFlipType.Rotate270FlipNone );
        }
    }
}
