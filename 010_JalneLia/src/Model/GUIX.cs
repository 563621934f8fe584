/*
 * Holds ten untyped object references and nothing else, so readers must cast each one back to its
 * real type.
 */
namespace JalneLia.Model
{
    class GUIX
    {
        public object UM { get; set; }
        public object DM { get; set; }
        public object IM { get; set; }
        public object WM { get; set; }
        public object CallingObject { get; set; }
        public object SHE { get; set; }
        public object SHI { get; set; }
        public object FSM { get; set; }
        public object SSM { get; set; }
        public object SWM { get; set; }
    }
}
