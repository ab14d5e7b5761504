namespace Quavatia.Models
{
    /// <summary>The parameters a QE recording is made with; their names are the storage keys of QEParametersModel's settings.</summary>
    public class QERecording
    {
        public string OperatorName { get; set; }
        public string MachineName { get; set; }
        public double BarDiameter { get; set; }
        public double Tolerance { get; set; }
        public double YoungsModulus { get; set; }
        public double BoreholeDiameter { get; set; }
    }

    /// <summary>The app-wide QE information; its names are storage keys of AppSettings.</summary>
    public class QeInfo
    {
        public bool UsesInches { get; set; }
    }
}
