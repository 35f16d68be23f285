/*
 * Holds the permission flags for one account (movement, view, create, change, delete) together
 * with the account's id, name and type, for display and editing. Each flag setter marks the
 * instance dirty, while the id, name and type setters leave the mark alone, so IsDirty reflects
 * only flag edits. The Browsable, ReadOnly and DisplayName attributes control how component-model
 * grids show these properties.
 */
using System;
using FinanceiroLibrary.Fluxo.Oficial.Conta;
using FinanceiroLibrary.Security.Perfis;
using System.ComponentModel;

namespace FinanceiroLibrary.Security.PerfisPermissao
{
    public class ContaPermissao : IDirty
    {
        /// <summary>
        /// Set by every flag setter and by the IsDirty setter. Nothing in this class clears it on
        /// its own.
        /// </summary>
        private bool dirty_;

        #region Propriedades

        private Guid _contaId = Guid.Empty;

        /// <summary>
        /// Id da Conta
        /// </summary>
        [Browsable(false)]
        public Guid ContaId
        {
            get { return _contaId; }
            set { _contaId = value; }
        }

        /// <summary>
        /// Nome da conta
        /// </summary>
        private string _contaNome = string.Empty;

        [ReadOnly(true)]
        public string ContaNome
        {
            get { return _contaNome; }
            set { _contaNome = value; }
        }

        /// <summary>
        /// Tipo da Conta
        /// </summary>
        private string _contaTipo = string.Empty;
        [ReadOnly(true)]
        [DisplayName("Tipo")]
        public string ContaTipo
        {
            get { return _contaTipo; }
            set { _contaTipo = value; }
        }

        bool _movimentacao;
        [DisplayName("Movimentação")]
        public bool Movimentacao
        {
            get
            {
                return this._movimentacao;
            }
            set
            {
                this._movimentacao = value;
                // The object is marked dirty without comparing against the old value, so assigning
                // the same value still flags it.
                this.dirty_ = true;
            }
        }

        bool _visualizar;
        public bool Visualizar
        {
            get
            {
                return this._visualizar;
            }
            set
            {
                _visualizar = value;
                dirty_ = true;
            }
        }

        bool _criar;
        public bool Criar
        {
            get
            {
                return this._criar;
            }
            set
            {
                _criar = value;
                dirty_ = true;
            }
        }

        bool _alterar;
        public bool Alterar
        {
            get
            {
                return this._alterar;
            }
            set
            {
                _alterar = value;
                dirty_ = true;
            }
        }

        bool _excluir;
        public bool Excluir
        {
            get
            {
                return this._excluir;
            }
            set
            {
                _excluir = value;
                dirty_ = true;
            }
        }

        /// <summary>
        /// Se esta instância não foi atualizada no banco de dados
        /// </summary>
        [Browsable(false)]
        public bool IsDirty
        {
            get { return dirty_; }
            // Writable so the dirty mark can be cleared or set directly; doing so does not touch
            // any flag value.
            set { dirty_ = value; }
        }
        #endregion
    }
}
