/*
 * Groups a nested enumeration of sex values: Masculino, Feminino, Indefinido.
 */
namespace Valdenor.Uteis.Compact
{
    public class Enumeradores
    {
        public enum Sexo
        {
            Masculino,
            Feminino,
            Indefinido
        }
    }
}
