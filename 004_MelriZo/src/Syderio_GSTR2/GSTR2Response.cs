/*
 * Shapes the GSTR2 upload response for JSON: one output message holds a list of actions, and each
 * action has a type code and its detail records.
 */
using System.Collections.Generic;

namespace MelriZo.Syderio_GSTR2
{

    public class GSTR2Response
    {
        public G2Message OutputResponse { get; set; }
    }
    public class G2Message
    {
        public List<G2Action> Actions { get; set; }
    }
    public class G2Action
    {
        public string ActionType { get; set; }
        public List<G2Detail> Details { get; set; }
    }
}
