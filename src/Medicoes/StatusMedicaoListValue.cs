/*
 * Maps the medição status codes A, F and C to their descriptions and to StatusMedicaoEnum by
 * position: item i matches enum value i, so the order in AddItems must follow the enum. Each
 * static helper builds a fresh list through Get and then searches or indexes it.
 */
using System;

using Csla;

namespace FinanceiroLibrary.Medicoes
{
  [Serializable]
  public class StatusMedicaoListValue : NameValueListBase<String, String>
  {
    #region Construtores
    private StatusMedicaoListValue() { AddItems(); }
    #endregion

    #region Métodos

    public static StatusMedicaoListValue Get() { return new StatusMedicaoListValue(); }

    #endregion

    private void AddItems()
    {
      this.RaiseListChangedEvents = false;
      this.IsReadOnly = false;

      this.Add(new NameValuePair("A", "Aberta"));
      this.Add(new NameValuePair("F", "Faturada"));
      this.Add(new NameValuePair("C", "Cancelada"));

      this.IsReadOnly = true;
      this.RaiseListChangedEvents = true;
    }

    public static string GetCodigo(StatusMedicaoEnum status)
    {
      // Indexes by the enum's int value, so Faturada (1) gives F; a value outside 0 to 2 makes the
      // indexer throw.
      return Get()[(int)status].Key;
    }

    /// <summary>
    /// A descrição do código (A, F, C); vazio quando não encontrado.
    /// </summary>
    public static string GetValue(string codigo)
    {
      StatusMedicaoListValue lista = Get();
      for (int i = 0; i < lista.Count; i++)
        if (lista[i].Key == codigo)
          return lista[i].Value;
      return string.Empty;
    }

    /// <summary>
    /// A situação pelo código; Aberta quando não encontrado.
    /// </summary>
    public static StatusMedicaoEnum GetEnum(string codigo)
    {
      // Matches the code exactly, so null, empty, lower-case or unknown codes all fall back to
      // Aberta.
      StatusMedicaoListValue lista = Get();
      for (int i = 0; i < lista.Count; i++)
        if (lista[i].Key == codigo)
          return (StatusMedicaoEnum)i;
      return StatusMedicaoEnum.Aberta;
    }

  }
}
