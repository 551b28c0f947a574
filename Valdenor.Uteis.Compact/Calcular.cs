/*
 * Computes late interest on Valor from the whole days that Base lies past Vencimento. Type 'C'
 * compounds daily and type 'S' applies a simple rate, and each uses ValorJuros as a fixed fallback
 * when no rate is set. Any other type, a date that is not past due, or any exception gives zero,
 * and every result goes through Formatar.Truncar with Decimais.
 */
using System;

namespace Valdenor.Uteis.Compact
{
    public class Calcular
    {
        public static double Juros(
            DateTime Base,
            DateTime Vencimento,
            double Valor,
            double TaxaJuros,
            double ValorJuros,
            int DiasTolerancia,
            char Tipo,
            int Decimais)
        {
            double dblRetorno = 0;
            // TimeSpan.Days keeps only whole days, so being late by part of a day counts as zero.
            TimeSpan tsDiferenca = Base - Vencimento;

            switch (Tipo)
            {
                case 'C':
                    try
                    {
                        // Within the tolerance the due date moves to its end, which leaves no
                        // positive days; beyond it, days still count from the original due date.
                        if (Base <= Vencimento.AddDays(DiasTolerancia))
                        {
                            Vencimento = Vencimento.AddDays(DiasTolerancia);
                            tsDiferenca = Base - Vencimento;
                        }

                        if ((TaxaJuros != 0) && (tsDiferenca.Days > 0))
                        {
                            // Compounds over whole days: 100 at 1% for 2 days gives 100 × 1.01² −
                            // 100 = 2.01.
                            dblRetorno = (Math.Pow((1 + (TaxaJuros / 100)), tsDiferenca.Days) * Valor) - Valor;
                            
                        }
                        else if ((ValorJuros != 0) && (tsDiferenca.Days > 0))
                        {
                            dblRetorno = ValorJuros * tsDiferenca.Days;
                        }
                        else
                        {
                            dblRetorno = 0;
                        }
                    }
                    catch (Exception)
                    {
                        dblRetorno = 0;
                    }
                    break;

                case 'S':
                    try
                    {
                        if(TaxaJuros > 0)
                        {
                            if (tsDiferenca.Days > 0)
                            {
                                // The simple rate ignores DiasTolerancia: 100 at 1% for 2 days
                                // gives 100 × 1 × 2 / 100 = 2.
                                dblRetorno = Valor * TaxaJuros * tsDiferenca.Days / 100;
                            }
                            else
                            {
                                dblRetorno = 0;
                            }
                        }
                        else if (ValorJuros > 0)
                        {
                            if (tsDiferenca.Days > 0)
                            {
                                // Unlike type 'C', the fixed amount here is charged once, not per
                                // day late.
                                dblRetorno = ValorJuros;
                            }
                            else
                            {
                                dblRetorno = 0;
                            }
                        }
                        else
                        {
                            dblRetorno = 0;
                        }
                    }
                    catch (Exception)
                    {
                        dblRetorno = 0;
                    }
                    break;
                default:
                    break;
            }

            return Formatar.Truncar(dblRetorno, Decimais);
        }
    }
}
