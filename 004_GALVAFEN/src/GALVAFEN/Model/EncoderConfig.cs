/*
 * Encoder settings object whose constructor seeds the bitrate fields and fixed flag from saved
 * application settings; the other encoder fields start at zero until assigned.
 */
namespace GALVAFEN.Model
{
    public class EncoderConfig
    {
        public EncoderConfig()
        {
            // Only a saved RenderIndex of exactly 5 takes the configurable branch; every other
            // value gets the fixed defaults below.
            if (GALVAFEN.Properties.Settings.Default.RenderIndex == 5)
            {
                this.fixedvalue = 1;
                // The saved bitrate is scaled by one million, so a setting of 8 gives 8000000 for
                // both average and maximum.
                this.averageBitRate = GALVAFEN.Properties.Settings.Default.bitrate * 1000000;
                this.maxBitRate = GALVAFEN.Properties.Settings.Default.bitrate * 1000000;
            }
            else
            {
                // Other render indexes use a fixed 10000000 for both average and maximum bitrate,
                // and the fixed flag becomes 0.
                this.fixedvalue = 0;
                this.averageBitRate = 10000000;
                this.maxBitRate = 10000000;
            }

        }
        public int averageBitRate { get; set; }
        public int encoderMaxQP { get; set; }
        public int encoderMaxQPB { get; set; }
        public int encoderMaxQPP { get; set; }
        public int encoderMinQP { get; set; }
        public int encoderMinQPB { get; set; }
        public int encoderMinQPP { get; set; }
        public int encoderRCMode { get; set; }

        public int fixedvalue { get; set; }

        public int maxBitRate { get; set; }

        public int gopLength { get; set; }

        public int idrPeriod { get; set; }

    }
}
