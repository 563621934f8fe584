using System.Collections.Generic;

namespace MelriZo.Syderio_GSTR1
{
    /// <summary>
    /// The upload service's reply to a GSTR-1 save: per section (ActionType) the counts and the
    /// records it rejected.
    /// </summary>
    public class GSTR1Response
    {
        public G1Message OutputResponse { get; set; }
    }
    public class G1Message
    {
        public List<G1Action> Actions { get; set; }
    }
    public class G1Action
    {
        public string ActionType { get; set; }
        public List<G1Detail> Details { get; set; }
    }
}
