/*
 * Holds one CentroCusto entry, code and description, as read from the JSON list by
 * ObterCentroCusto.
 */
namespace EldaRa.Models
{
    public class CentroCusto
    {
        public string codCCusto { get; set; }

        public string descricao { get; set; }
    }
}
