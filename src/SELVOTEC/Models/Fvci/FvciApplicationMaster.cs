namespace SELVOTEC.Models.Fvci
{
    /// <summary>
    /// One row of an application list.
    /// </summary>
    public class FvciApplicationMaster
    {
        public string? ApplicationId { get; set; }
        public int CurrentStageId { get; set; }
    }
}
