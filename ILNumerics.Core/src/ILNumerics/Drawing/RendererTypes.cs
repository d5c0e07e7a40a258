namespace ILNumerics.Drawing {

    /// <summary>
    /// Various types of renderers to support
    /// </summary>
    public enum RendererTypes {
        /// <summary>
        /// Use this renderer to draw to screen or bitmaps
        /// </summary>
        GDI,

        /// <summary>
        /// Use this renderer to get a more performant 
        /// and appealing plot on OpenGL enabled graphics cards.
        /// </summary>
        OpenGL,

        /// <summary>
        /// Use this enum to enable DirectX rendering.
        /// </summary>
        DirectX,

        /// <summary>
        /// Use this enum type to create SVG graphics.
        /// </summary>
        SVG,

        /// <summary>
        /// Use this enum to enable WebGL rendering.
        /// </summary>
        WebGL,

        /// <summary>
        /// Use this renderer as a simple xml type 
        /// mechanism to generate serialized views of the GUI. 
        /// </summary>
        XML,

        /// <summary>
        /// Use this enum as a future placeholder for 
        /// possible new rendering technologies alongside
        /// DirectX, OpenGL or GDI 
        /// </summary>
        Other
    }
}
