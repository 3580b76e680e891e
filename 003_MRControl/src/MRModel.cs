using System.Collections.Generic;

namespace MRModel
{
    /// <summary>
    /// The input list that the host serialises and hands to its recorder.
    /// </summary>
    public class Input_listItem_Root
    {
        public List<Input_listItem> input_list;
    }

    /// <summary>
    /// One item of the canvas, scaled to the output size; type is "text", "picture", "camera", "gameVideo" or
    /// "gameAudio".
    /// </summary>
    public class Input_listItem
    {
        public string type;
        public string src;
        public string color;
        public int size;
        public int x;
        public int y;
        public int width;
        public int height;
        public int zOrder;
    }
}
