namespace Master_Builder
{
    /// <summary>
    /// Constantes del proyecto: los límites de la sala y las correcciones de colisión y de sombra.
    /// </summary>
    public class ConstantesProyecto
    {
        // Paredes de la sala (SceneManager.BORDER_MAX_X, SceneManager.BORDER_MAX_Y)
        public const float X_MAX_OBJECT_BUILD = 4f;
        public const float Y_MAX_OBJECT_BUILD = 10f;

        // Separación que se guarda entre dos cosas que se tocan
        public const float X_CORRECTION_COLLISION = 0.001f;
        /// <summary>
        /// moveCuboid and resolveCollisionsCuboid write 0.001f directly, so changing these
        /// constants does not change the gap kept there; the wall, floor and shadow code reads
        /// them.
        /// </summary>
        public const float Y_CORRECTION_COLLISION = 0.001f;
        public const float Z_CORRECTION_COLLISION = 0.001f;

        // Altura de una sombra por encima de la superficie donde se apoya
        public const float Y_SHADOW_LEANING = 0.001f;

        // Tipos de cuboide que esta escena no tiene (-1: ningún tipo)
        public const int INDEX_SHADOW_CUBOID = -1;
        public const int INDEX_CUBOID_GROUND_MAIN = -1;
    }
}
