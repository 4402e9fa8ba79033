using co.com.lorvoro.kronos.exception;

namespace co.com.lorvoro.kronos
{
    /// <summary>
    /// Tipo de autenticación ante la TSA. TSAProperties.validate la valida antes de estampar.
    /// </summary>
    public interface TSAAuthentication
    {
        /// <summary>
        /// Valida que los datos de la autenticación estén completos.
        /// </summary>
        /// <exception cref="KronosException"></exception>
        void validate();
    }
}
