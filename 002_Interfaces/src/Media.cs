/*
 * Holds a media item built by MediaParser from an alias string.
 */
using System;
using UnityEngine;

public class Media  {


	#region Members

	private string m_Alias;

	#endregion

	#region Constructors

		public Media(string alias) {
			
		}

	#endregion
	
	#region Methods

        public System.Object GetMedia() {
		    return null;
	    }
	#endregion
}
