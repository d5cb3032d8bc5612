namespace IXVIRO.Common.Models.DTOs.Response
{
    /// <summary>
    /// The envelope the IXVIRO API wraps its answers in.
    /// </summary>
    public class IxviroApiResponse<T>
    {
        public bool Success { get; set; }
        public T? Data { get; set; }
        public string? Message { get; set; }
    }
}
