namespace SELVOTEC.Models
{
    /// <summary>
    /// A row of selvotec."ATS_MSTR_TBL": an authorised signatory of a DDP.
    /// </summary>
    public class ATSMaster
    {
        public int AMT_ASM_ID { get; set; }
        public int AMT_DDP_CODE { get; set; }
        public string AMT_NAME { get; set; }
        public string? AMT_DESIGNATION { get; set; }
        public string? AMT_EMAIL { get; set; }
    }
}
