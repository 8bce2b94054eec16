namespace SELVOTEC.Models
{
    /// <summary>
    /// The envelope every endpoint answers with; StatusCode also sets the HTTP status in ToActionResult.
    /// </summary>
    public class ResponseObject<T>
    {
        public ResponseObject(int status, bool success, string message, T? data)
        {
            StatusCode = status;
            Success = success;
            Message = message;
            Data = data;
        }

        public int StatusCode { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }
        public T? Data { get; set; }
    }

    public class ResponseObject : ResponseObject<string>
    {
        public ResponseObject(int status, bool success, string message, string? data) : base(status, success, message, data) { }
    }
}
