/*
 * Splits Valor into installment amounts, or uses it unchanged as every installment when it was
 * entered per installment.
 */
using System;

namespace FinanceiroLibrary.Contas.MultiplosLancamentos
{
	public partial class MultiplosLancamentos
	{
		/// <summary>
		/// Calcula os valores das parcelas.
		/// </summary>
		public void CalcularParcelas()
		{
			if (!ValorInformadoComoParcela)
			{
				_valorParcela = Math.Round(this.Valor / this.NumeroParcelas, 2);
				// The rounding remainder goes to the first installment: 100 over 3 gives 33.33
				// each and 33.34 for the first.
				_valorPrimeiraParcela = Valor - (_valorParcela * (NumeroParcelas - 1));
			}
			else
			{
				_valorParcela = this.Valor;
				_valorPrimeiraParcela = this.Valor;
			}
		}
	}
}
