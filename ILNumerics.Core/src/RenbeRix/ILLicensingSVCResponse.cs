namespace RenbeRix {
    /// <summary>
    /// Carries a single line of text for status information and an (optional) content element for 
    /// further return values of the License Service webservice invocation
    /// </summary>
    public class ILLicensingSVCResponse {
        /// <summary>
        /// Until assigned, Message and Content are null and IsSuccess is false.
        /// </summary>
        public string Message { get; set; }
        public bool IsSuccess { get; set; }
        public string Content { get; set; }
    }
}
