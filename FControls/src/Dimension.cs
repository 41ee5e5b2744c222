/*
 * Holds mutable height and width values together with their lower and upper bounds.
 */
namespace FControls {
    internal class Dimension {

        public double Height;
        public double MinHeight;
        
        public double Width;
        public double MinWidth;

        /// <summary>
        /// Maximums start unbounded.
        /// </summary>
        public double MaxHeight = double.PositiveInfinity;
        public double MaxWidth = double.PositiveInfinity;

        public Dimension() {

        }
    }

}
