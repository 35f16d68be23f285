/*
 * Holds collection follow-up data: a next-contact date kept in one SmartDate field and shown both
 * as a DateTime and as text, plus a trimmed status. Each setter stores the value and calls
 * PropertyHasChanged only when it differs, so assigning the same value neither marks the object
 * dirty nor re-runs validation.
 */
namespace FinanceiroLibrary.Contas.Recebimentos.Cobranca
{
	[System.Serializable]
	public partial class CobrancaDados : Csla.BusinessBase<CobrancaDados>
	{

		#region Propriedades

		/// <summary>
		/// Data do próximo contato para cobrança
		/// </summary>
        public System.DateTime ProximoContatoData 
        {
            get { return _proximoContatoData.Date; }
            set
            {
                if (!_proximoContatoData.Date.Equals(value))
                {
                    // A new SmartDate replaces the field, so the text that
                    // ProximoContatoDataString reads follows the same value.
                    _proximoContatoData = new Csla.SmartDate(value);
                    PropertyHasChanged("ProximoContatoData");
                }
            }			
		}
		/// <summary>
		/// Data do próximo contato para cobrança
		/// </summary>
		public string ProximoContatoDataString 
		{
            get { return _proximoContatoData.Text; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = string.Empty;
                
                value = value.Trim();

                if (!_proximoContatoData.Equals(value))
                {
                    _proximoContatoData.Text = value;
                    // Only the text property is reported, but the two-way link made with
                    // AddDependantProperty re-checks the DateTime property's rules too.
                    PropertyHasChanged("ProximoContatoDataString");
                }
            }			
		}

		private System.String _situacao = string.Empty;
		/// <summary>
		/// Situação para a cobrança
		/// </summary>
		public System.String Situacao {
			get { return _situacao; }
			set
			{
				// Null becomes empty so Trim cannot throw; a blank status then fails the
				// StringRequired rule on Situacao.
				if(string.IsNullOrEmpty(value))
					value = string.Empty;
				
				value = value.Trim();

				if(!_situacao.Equals(value))
				{
					_situacao = value;
					PropertyHasChanged("Situacao");
				}
			}
		}

		#endregion

		#region Construtores

		public CobrancaDados() { /* Construtor publico para a herança das propriedades */}
		
		#endregion
	}
}
