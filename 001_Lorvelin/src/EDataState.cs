// The loading state of a data manager: the same states as LorvelinDataManager's.
global using EDataState = LorvelinDataManager.ELorvelinDataState;
