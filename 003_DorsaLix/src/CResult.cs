namespace DorsaLix
{
    /// <summary>
    /// The result of an operation: ok when it has no error message
    /// </summary>
    public class CResult
    {
        public string ErrorMessage { get; set; }

        public bool Ok { get { return string.IsNullOrEmpty(ErrorMessage); } }
    }
}
