namespace PrideVex.Social {
    /// <summary>
    /// Результат инициализации изображения.
    /// </summary>
    public class ImageGenerationInitImageResult {
        /// <summary>
        /// Images is an array; each holds a string, so callers must parse Fields and Url
        /// themselves.
        /// </summary>
        public string Id { get; set; }

        public string Fields { get; set; }

        public string Url { get; set; }
    }

    /// <summary>
    /// Результат генерации изображения.
    /// </summary>
    public class ImageGenerationGenerateResult {
        public string[] Images { get; set; }
    }
}
