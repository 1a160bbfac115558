/// <summary>
/// Enumerado que contiene los eventos específicos de la actualización de contenido.
/// </summary>
public enum ContentUpdateEvent
{

    /// <summary>
    /// El jugador desea hacer un retry para solucionar un fallo de conexión a internet.
    /// </summary>
    ON_RETRY_CONNECTION,

    /// <summary>
    /// El jugador desea ignorar los fallos a la hora de descargar contenido de actualizaciones.
    /// </summary>
    ON_PROCEED_TO_GAME,

    /// <summary>
    /// El sistema ha terminado de lanzar todas las peticiones necesarias para actualizar el juego
    /// </summary>
    ON_FINISHED_SENDING_REQUESTS
}
