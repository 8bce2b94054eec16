/*
 * Declares one lookup, selected by a type string, that returns master data as untyped object
 * sequences grouped under string keys.
 */
using Dapper;
using SELVOTEC.Interfaces;
using SELVOTEC.Models.Common;
using Microsoft.AspNetCore.Http.HttpResults;
using SELVOTEC.Models;

namespace SELVOTEC.Interfaces
{
    public interface IMasterRepository
    {
        Task<ResponseObject<Dictionary<string, IEnumerable<object>>>> GetMasterDataAsync(string type);
    }
}
