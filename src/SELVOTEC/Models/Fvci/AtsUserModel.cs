namespace SELVOTEC.Models.Fvci
{
    /// <summary>
    /// An ATS user chosen by the DDP for an application; the list is passed to the database as JSON.
    /// </summary>
    public class AtsUserModel
    {
        public int asm_id { get; set; }
    }
}
