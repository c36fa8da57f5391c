using System.Drawing;

namespace PrisaBex
{
    /// <summary>
    /// A report row's screen rectangle and the pipe it shows, for picking a pipe from a report.
    /// </summary>
    public class ReportPipeLine
    {
        public Rectangle lineRect { get; set; }
        public TPPipeObject itsPipe { get; set; }

        public ReportPipeLine(Rectangle lineRect, TPPipeObject pipe)
        {
            this.lineRect = lineRect;
            itsPipe = pipe;
        }
    }
}
