/*
 * One vehicle entry: vehicle number, starting place and state, trip sheet, transport mode and
 * document details, with numeric codes as long and TransDocDate left as object so any JSON value
 * can bind.
 */
namespace MelriZo.GSP.Adaequare.Response
{
    public class VehiclListDetail
    {
        public string UpdMode { get; set; }
        public string VehicleNo { get; set; }
        public string FromPlace { get; set; }
        public long FromState { get; set; }
        public long TripshtNo { get; set; }
        public string UserGstinTransin { get; set; }
        public string EnteredDate { get; set; }
        public long TransMode { get; set; }
        public string TransDocNo { get; set; }
        public object TransDocDate { get; set; }
        public long GroupNo { get; set; }
    }
}
