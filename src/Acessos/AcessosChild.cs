using System;
using Csla;

namespace FinanceiroLibrary.Acessos
{
    /// <summary>
    /// Plain value object, not a CSLA base type; it is built only through New and cannot change
    /// afterwards.
    /// </summary>
    [Serializable]
    public class AcessosChild
    {
        #region variáveis membro
        private Guid _id = Guid.Empty;
        private string _nomeAcesso = string.Empty;
        private double _tempoResposta = 0;
        private bool _selecionado = false;
        #endregion

        #region propriedades de objeto de negócio
        /// <summary>
        /// Retorna o valor 
        /// </summary>
        /// <value>Id</value>
        public Guid Id
        {
            get { return _id; }
        }
        /// <summary>
        /// Retorna o valor 
        /// </summary>
        /// <value>Nome do acesso</value>
        public string NomeAcesso
        {
            get { return _nomeAcesso; }
        }
        
        /// <summary>
        /// Retorna o valor 
        /// </summary>
        /// <value>Tempo que demorou para responder</value>
        public double TempoResposta
        {
            get { return _tempoResposta; }
        }

        public string TempoRespostaString
        {
            get
            {
                // Zero means no response, which AcessosList stores for unavailable accesses. Other
                // values are divided by 1000 and formatted in the current culture, so 1500 shows
                // as "1.5" or "1,5".
                return _tempoResposta == 0 ? "Sem resposta" : (_tempoResposta / 1000).ToString();
            }
        }

        /// <summary>
        /// Retorna o valor 
        /// </summary>
        /// <value>Indica se o acesso é o configurado para o grupo do usuário</value>
        public bool Selecionado
        {
            get { return _selecionado; }
        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// tempoAcesso is stored unchanged; pass 0 for an access that did not respond.
        /// </summary>
        public static AcessosChild New(Guid id, string nomeAcesso, double tempoAcesso, bool selecionado)
        {
            return new AcessosChild(id, nomeAcesso, tempoAcesso, selecionado);
        }

        #endregion

        private AcessosChild(Guid id, string nomeAcesso, double tempoAcesso, bool selecionado)
        {
            _id = id;
            _nomeAcesso = nomeAcesso;
            _tempoResposta = tempoAcesso;
            _selecionado = selecionado;
        }
    }
}
