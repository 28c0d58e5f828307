// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the colours of the diff and merge tools.
namespace Codice.CM.Client.Differences.Graphic
{
    /// <summary>
    /// Mix blends each channel as (a*(255-w) + b*w)/255 with integer division and keeps the alpha
    /// of a, and Alpha then replaces that alpha. For example, GetDeleteDiffColor of SourceColor
    /// mixes red as (94*127 + 253*128)/255 = 173 and then sets alpha 96.
    /// </summary>
    public class ColorConfiguration
    {
        public static ColorConfiguration Value = new ColorConfiguration();

        public ArgbColor SourceColor = new ArgbColor(255, 94, 151, 246);
        public ArgbColor BaseColor = new ArgbColor(255, 144, 164, 174);
        public ArgbColor DestinationColor = new ArgbColor(255, 174, 213, 129);
        public ArgbColor AddedColor = new ArgbColor(255, 54, 205, 64);
        public ArgbColor ChangedColor = new ArgbColor(255, 94, 151, 246);
        public ArgbColor DeletedColor = new ArgbColor(255, 253, 88, 88);
        public ArgbColor MovedColor = new ArgbColor(255, 186, 104, 200);
        public ArgbColor MultifileMovedColor = new ArgbColor(255, 121, 134, 203);
        public ArgbColor TransparentMultifileMovedColor = new ArgbColor(64, 121, 134, 203);
        public ArgbColor DiffLinesMoveColor = new ArgbColor(255, 159, 168, 218);
        public ArgbColor EmptyColor = new ArgbColor(0, 255, 255, 255);
        public ArgbColor MergeAutomaticConflictColor = new ArgbColor(255, 77, 182, 172);
        public ArgbColor MergeManualConflictColor = new ArgbColor(255, 224, 96, 85);
        public ArgbColor MergeManualSolvedConflictColor = new ArgbColor(255, 246, 191, 38);
        public ArgbColor CurrentConflictBorderColor = new ArgbColor(255, 255, 138, 101);
        public ArgbColor ResolvedColor = new ArgbColor(255, 54, 205, 64);
        public ArgbColor UnresolvedColor = new ArgbColor(255, 253, 88, 88);
        public ArgbColor UnselectedLineColor = new ArgbColor(255, 240, 240, 240);
        public ArgbColor UnspecifiedIconTypeColor = new ArgbColor(255, 77, 208, 225);

        public ArgbColor GetCombinedColor()
        {
            return Mix(SourceColor, DestinationColor, 128);
        }

        public ArgbColor GetDiffColor(ArgbColor color)
        {
            return Alpha(color, 96);
        }

        public ArgbColor GetDeleteDiffColor(ArgbColor color)
        {
            return Alpha(Mix(color, DeletedColor, 128), 96);
        }

        public ArgbColor GetInsideDiffColor(ArgbColor color)
        {
            return Alpha(color, 192);
        }

        public ArgbColor GetMoveColor(ArgbColor color)
        {
            return Alpha(Mix(color, MovedColor, 128), 96);
        }

        public ArgbColor GetUnselectedColor(ArgbColor color)
        {
            return Alpha(Mix(color, UnselectedLineColor, 192), 96);
        }

        static ArgbColor Alpha(ArgbColor color, int alpha)
        {
            return color == null ? null : new ArgbColor(alpha, color.R, color.G, color.B);
        }

        static ArgbColor Mix(ArgbColor a, ArgbColor b, int weightOfB)
        {
            return new ArgbColor(
                a.A,
                (a.R * (255 - weightOfB) + b.R * weightOfB) / 255,
                (a.G * (255 - weightOfB) + b.G * weightOfB) / 255,
                (a.B * (255 - weightOfB) + b.B * weightOfB) / 255);
        }
    }
}
