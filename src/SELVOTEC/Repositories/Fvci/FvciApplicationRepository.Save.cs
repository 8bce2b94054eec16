using SELVOTEC.DTOs.Fvci;
using SELVOTEC.Interfaces;

namespace SELVOTEC.Repositories.Fvci
{
    public partial class FvciApplicationRepository : IFvciApplicationRepository
    {
        public async Task<string> SaveFvciApplicationAsync(DraftFvciApplicationDto application, string role_code)
        {
            throw new NotImplementedException();
        }
    }
}
