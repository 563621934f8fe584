using System.Collections.Generic;

namespace MelriZo.Syderio_GSTR1
{
    /// <summary>
    /// Reply of the GSTR-1 save: per section (ActionType) the record counts and the rejected
    /// records, read by the summary and the error forms.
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
