// The loading state of a data manager: the states of StoryDataManager's (and LorvelinDataManager's).
global using EDataState = StoryDataManager.EStoryDataState;
