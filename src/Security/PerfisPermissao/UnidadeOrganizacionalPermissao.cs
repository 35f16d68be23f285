/*
 * Holds the view, create, change and delete flags for one organizational unit, plus a list of
 * per-account permission entries under it. Each flag setter marks the unit dirty on any
 * assignment. IsDirty also reports true when any contained account entry is dirty, so a single
 * check covers the whole unit. Setting IsDirty changes only the unit's own mark and leaves the
 * account entries as they are.
 */
using System;
using System.Collections.Generic;
using FinanceiroLibrary.Fluxo.Oficial.Conta;
using System.Data.SqlClient;
using System.ComponentModel;

namespace FinanceiroLibrary.Security.PerfisPermissao
{
    public class UnidadeOrganizacionalPermissao : IDirty
    {
        private bool dirty_;

        #region Propriedades

        private Guid _unidadeOrganizacionalId = Guid.Empty;

        /// <summary>
        /// Id da Unidade Organizacional
        /// </summary>
        [Browsable(false)]
        public Guid UnidadeOrganizacionalId
        {
            get { return _unidadeOrganizacionalId; }
            set { _unidadeOrganizacionalId = value; }
        }

        /// <summary>
        /// Nome da Unidade Organizacional
        /// </summary>
        private string _unidadeOrganizacionalNome = string.Empty;

        [ReadOnly(true)]
        public string UnidadeOrganizacionalNome
        {
            get { return _unidadeOrganizacionalNome; }
            set { _unidadeOrganizacionalNome = value; }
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
                // Marks the unit dirty even when the same value is assigned again.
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
        /// Created once and never replaced; account entries are added or removed through the list
        /// this property returns.
        /// </summary>
        private List<ContaPermissao> _contaPermissaoList = new List<ContaPermissao>();
        public List<ContaPermissao> ContaPermissaoList
        {
            get
            {
                return this._contaPermissaoList;
            }
        }


        /// <summary>
        /// Se esta instância não foi atualizada no banco de dados
        /// </summary>
        [Browsable(false)]
        public bool IsDirty
        {
            get
            {
                // Starts from the unit's own mark and ORs in each account's mark. For example, a
                // clean unit with one edited account reports true, and an empty list leaves the
                // result equal to the unit's own mark.
                bool ret = this.dirty_;
                foreach (ContaPermissao conta in this._contaPermissaoList)
                    ret = ret || conta.IsDirty;

                return ret;
            }
            // Changes only the unit's own mark. Clearing the whole state also needs each
            // ContaPermissao's IsDirty to be reset.
            set { dirty_ = value; }
        }
        #endregion
    }
}
