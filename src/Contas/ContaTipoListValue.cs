/*
 * Supplies account-type code and name pairs as a read-only Csla name-value list and converts
 * between ContaTipoEnum, the codes and the display names. The full list holds five pairs in a
 * fixed order, with ND first under a caller-chosen name. The LancamentoTipoEnum constructor builds
 * a shorter list. Each static lookup builds a fresh full list and either indexes it by enum value
 * or searches it by code.
 */
using System;

using Csla;
using Csla.Data;
using OtimizaCsla;
using OtimizaCoreSF;
using CoreLibrary;

namespace FinanceiroLibrary.Contas
{
  [Serializable]
  public class ContaTipoListValue : NameValueListBase<String, String>
  {
    #region Construtores
    private ContaTipoListValue(): this(string.Empty) {}
    private ContaTipoListValue(string inicial) { AddItems(inicial); }
    
    /// <summary>
    /// Credito gets CA, CO and R; every other value, not only a debit, gets CA and P.
    /// </summary>
    private ContaTipoListValue(Lancamentos.LancamentoTipoEnum lancamentoTipo) 
    {
      switch (lancamentoTipo)
      {
        case Lancamentos.LancamentoTipoEnum.Credito:
          AddItemsCredito();
          break;
        default:
          AddItemsDebito();
          break;
      }
    }
    #endregion
    
    #region Métodos

    public static ContaTipoListValue Get(){return new ContaTipoListValue(string.Empty);}
    public static ContaTipoListValue Get(string valorInicial){return new ContaTipoListValue(valorInicial);}
    public static ContaTipoListValue Get(Lancamentos.LancamentoTipoEnum tipoLancamento) { return new ContaTipoListValue(tipoLancamento); }

    #endregion

    /// <summary>
    /// A fixed mapping that does not depend on list order; unmapped values give an empty string.
    /// </summary>
    public static string GetSigla(ContaTipoEnum contaTipo)
    {
      switch (contaTipo)
      {
        case ContaTipoEnum.ND:
          return "ND";
        case ContaTipoEnum.Capital:
          return "CA";
        case ContaTipoEnum.Cobranca:
          return "CO";
        case ContaTipoEnum.Pagamento:
          return "P";
        case ContaTipoEnum.Recebimento:
          return "R";
        default:
          return string.Empty;
      }
    }

    private void AddItems(string valorInicial)
    {
      // Events are off and the read-only flag is lifted while adding, because the Csla list
      // rejects Add when read-only.
      this.RaiseListChangedEvents = false;
      this.IsReadOnly = false;
      
      // Order matters: GetCodigo, GetValor and GetEnum treat each position as the enum's numeric
      // value, so the enum values must follow this order. ND's name is the caller's valorInicial.
      this.Add(new NameValuePair("ND", valorInicial));
      this.Add(new NameValuePair("CA", "Capital"));
      this.Add(new NameValuePair("CO", "Cobrança"));
      this.Add(new NameValuePair("P", "Pagamento"));
      this.Add(new NameValuePair("R", "Recebimento"));

      this.IsReadOnly = true;
      this.RaiseListChangedEvents = true;
    }

    private void AddItemsCredito()
    {
      this.RaiseListChangedEvents = false;
      this.IsReadOnly = false;
      this.Add(new NameValuePair("CA", "Capital"));
      this.Add(new NameValuePair("CO", "Cobrança"));
      this.Add(new NameValuePair("R", "Recebimento"));
      this.IsReadOnly = true;
      this.RaiseListChangedEvents = true;
    }

    private void AddItemsDebito()
    {
      this.RaiseListChangedEvents = false;
      this.IsReadOnly = false;
      this.Add(new NameValuePair("CA", "Capital"));
      this.Add(new NameValuePair("P", "Pagamento"));
      this.IsReadOnly = true;
      this.RaiseListChangedEvents = true;
    }

    public static string GetCodigo(ContaTipoEnum tipoEnum)
    {
      // Indexes a fresh full list built with an empty ND name by (int)tipoEnum, so
      // GetValor(ContaTipoEnum.ND) returns an empty string.
      return Get()[(int)tipoEnum].Key;
    }

    public static string GetValor(ContaTipoEnum tipoEnum)
    {
      return Get()[(int)tipoEnum].Value;
    }

    /// <summary>
    /// Linear search by code; an unknown code gives an empty string.
    /// </summary>
    public static string GetValor(string codigo)
    {
      ContaTipoListValue lista = Get();
      for (int i = 0; i < lista.Count; i++)
        if (lista[i].Key == codigo)
          return lista[i].Value;
      return string.Empty;
    }

    /// <summary>
    /// The code's position becomes the enum value, for example "P" at index 3; an unknown code
    /// gives ND.
    /// </summary>
    public static ContaTipoEnum GetEnum(string codigo)
    {
      ContaTipoListValue lista = Get();
      for (int i = 0; i < lista.Count; i++)
        if (lista[i].Key == codigo)
          return (ContaTipoEnum)Enum.ToObject(typeof(ContaTipoEnum), i);
      return ContaTipoEnum.ND;
    }

  }
}
