/*
 * Chooses the width and height of a remote headset's stream from the saved render setting and the
 * device model. GetSolutionHeigt takes a height from one of three per-model tables or from a
 * custom option, then derives the width with a per-model factor, while some models get a fixed
 * size instead.
 */
using GALVAFEN.DataMode;
using GALVAFEN.Model;
using GALVAFEN.Pages;
using GALVAFEN.Properties;
using System.Linq;

namespace GALVAFEN.Utils
{
    public class Resolution
    {
        public Resolution(int w, int h)
        {
            whith = w;
            height = h;
        }
        public int whith { get; set; }
        public int height{ get; set; }
    }

    public class DevSolution
    {
        /// <summary>
        /// Heights indexed by RenderIndex 0-4. The DaPeng and Idealens tables replace this one for
        /// those models, and every other model uses it.
        /// </summary>
        public static int[] ResolutionDefalt = new int[] { 1440, 1600, 1440, 1080, 720 };
        public static int[] ResolutionDaPeng = new int[] { 1280, 1280, 1280, 960, 640 };
        public static int[] ResolutionIdealens = new int[] { 2160, 2160, 1600, 1440, 1080 };
        /// <summary>
        /// Picks the stream resolution. RenderIndex selects one of five entries (0-4) in the
        /// per-model height table. Index 5 means a custom option from RenderIndexTwo, and -1 there,
        /// or a key that matches no option, falls back to entry 0.
        /// </summary>
        public static Resolution GetSolutionHeigt(EWifiRemoteDevType DevType)
        {
            int ResHeight = 1080;

            int Index = Settings.Default.RenderIndex;

            // RenderIndex must stay within 0-5. After this block it indexes the five-entry tables
            // directly, so any other value throws.
            if( Index == 5) {
                if( Settings.Default.RenderIndexTwo != -1 ) {
                    ResolutionOption resOp;
                    resOp = SettingContentControl.ResolutionOptions.Where(p => p.Key == Settings.Default.RenderIndexTwo).FirstOrDefault();
                    if(resOp != null) {
                        // A matched custom option is returned as is. It skips both the height
                        // tables and the per-model width factor below, including the fixed sizes.
                        return new Resolution(resOp.Width, resOp.Height);
                    }
                    Index = 0;
                } else {
                    Index = 0;
                }
            }
            if ( DevType == EWifiRemoteDevType.eDaPengVR ) {
                ResHeight = DevSolution.ResolutionDaPeng[Index];
            } else  if ( DevType == EWifiRemoteDevType.eIdealens ) {
                ResHeight = DevSolution.ResolutionIdealens[Index];
            } else {
                ResHeight = DevSolution.ResolutionDefalt[Index];
            }

            // The width is the factor times the height, truncated. A default model at index 3
            // gives 2.0 × 1080, so 2160×1080. Idealens at index 0 gives 1.77778 × 2160 =
            // 3840.0048, so 3840×2160.
            float fScaleFaetor = 2.0f;
            if ( DevType == EWifiRemoteDevType.eXiaoMiVR ) {
                fScaleFaetor = 1.77778f;
            } else  if (DevType == EWifiRemoteDevType.eIdealens) {
                fScaleFaetor = 1.77778f;
            } else if ( DevType == EWifiRemoteDevType.eValrevioX1 ) {
                // These models get a fixed size, whatever table height was picked above.
                return new Resolution(2560,1440);
            } else if(DevType == EWifiRemoteDevType.eSonic || DevType == EWifiRemoteDevType.eCMCCCM1 ) {
                return new Resolution(3200, 1600);
            } else {
                fScaleFaetor = 2.0f;
            }
            return new Resolution( (int)(fScaleFaetor * ResHeight),ResHeight);

        }
    }
}
